<%@ Page Language="C#" Inherits="RenriZa.CannotUsePortal" %>
<!DOCTYPE html>
<html>
<head><title>Cannot use portal</title></head>
<body>
  <form id="form1" runat="server">
    <h1><asp:Literal ID="litMessage" runat="server" Text="Access denied" /></h1>
    <p><asp:Label ID="lblErrorMsg" runat="server" /></p>
    <p><asp:Button ID="btn_login_submit" runat="server" Text="Sign in as another user" OnClick="Login_submit" /></p>
  </form>
</body>
</html>
