<%@ Page Language="C#" Inherits="RenriZa.Login" %>
<!DOCTYPE html>
<html>
<head><title>Sign in</title></head>
<body>
  <form id="form1" runat="server">
    <h1>Sign in</h1>
    <asp:Label ID="lbl_error" runat="server" CssClass="error" ForeColor="Red" />
    <p><label>User name <asp:TextBox ID="txt_login_username" runat="server" /></label></p>
    <p><label>Password <asp:TextBox ID="txt_login_password" runat="server" TextMode="Password" /></label></p>
    <p><asp:CheckBox ID="cb_remember" runat="server" Text="Remember me" /></p>
    <p>
      <asp:Button ID="btn_login_submit" runat="server" Text="Sign in" OnClick="Login_submit" />
      <asp:Button ID="btn_guest" runat="server" Text="Sign in as guest" OnClick="Guest_submit" />
    </p>
    <p>
      <asp:HyperLink ID="lnk_register" runat="server" NavigateUrl="~/Register.aspx" Text="Register" />
      <asp:HyperLink ID="lnk_forgot" runat="server" NavigateUrl="~/ForgotPassword.aspx" Text="Forgot password?" />
    </p>
  </form>
</body>
</html>
