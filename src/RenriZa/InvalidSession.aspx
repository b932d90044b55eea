<%@ Page Language="C#" Inherits="RenriZa.InvalidSession" %>
<!DOCTYPE html>
<html>
<head><title>Invalid session</title></head>
<body>
  <form id="form1" runat="server">
    <h1><asp:Literal ID="litMessage" runat="server" Text="Your session is not valid" /></h1>
    <p><asp:Literal ID="Literal1" runat="server" Text="Your session has expired or was ended. Please sign in again." /></p>
  </form>
</body>
</html>
