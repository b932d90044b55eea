<%@ Page Language="C#" Inherits="RenriZa.ConfirmAccount" %>
<!DOCTYPE html>
<html>
<head><title>Account confirmed</title><link id="lnk" runat="server" rel="icon" href="favicon.ico" /></head>
<body>
  <form id="form1" runat="server">
    <h1><asp:Label ID="Label1" runat="server" Text="Your account is confirmed" /></h1>
    <p><asp:Label ID="Label2" runat="server" Text="Name: " /><asp:Label ID="labelName" runat="server" /></p>
    <p><asp:Label ID="Label3" runat="server" Text="E-mail: " /><asp:Label ID="labelEmail" runat="server" /></p>
    <p><a id="ankDetails" runat="server">Sign in</a></p>
  </form>
</body>
</html>
