<%@ Page Language="C#" Inherits="RenriZa.SL.Error" %>
<!DOCTYPE html>
<html>
<head><title>Error</title><link id="lnk" runat="server" rel="icon" href="../favicon.ico" /></head>
<body>
  <form id="form1" runat="server">
    <h1><asp:Label ID="Label1" runat="server" Text="Error" /></h1>
    <asp:Literal ID="litMessage" runat="server" />
    <h2><asp:Label ID="lblErrorMsg" runat="server" /></h2>
    <asp:Literal ID="litLog" runat="server" />
    <pre id="error_message_container" runat="server"></pre>
  </form>
</body>
</html>
