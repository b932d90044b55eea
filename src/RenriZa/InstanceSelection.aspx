<%@ Page Language="C#" Inherits="RenriZa.InstanceSelection" %>
<!DOCTYPE html>
<html>
<head><title>Select an instance</title></head>
<body>
  <div id="login_logo" runat="server"></div>
  <form id="Login" runat="server">
    <div id="instance_panel" runat="server">
      <p><label>Instance <asp:DropDownList ID="select_instance" runat="server" /></label></p>
      <asp:Label ID="lbl_error" runat="server" CssClass="error" ForeColor="Red" />
      <p><asp:Button ID="btn_login_submit" runat="server" Text="Sign in" OnClick="Login_submit" /></p>
      <p><a id="aChangeCreds" runat="server" href="Login.aspx">Sign in as another user</a></p>
    </div>
    <asp:HiddenField ID="displayType" runat="server" />
  </form>
</body>
</html>
