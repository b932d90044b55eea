<%@ Page Language="C#" Inherits="RenriZa.UnSupportedBrowser" %>
<!DOCTYPE html>
<html>
<head><title>Unsupported browser</title></head>
<body>
  <form id="form1" runat="server">
    <h1>Your browser is not supported</h1>
    <p>Some parts of the portal may not work in this browser.</p>
    <asp:HiddenField ID="referalURL" runat="server" />
    <asp:Button ID="btn_continue" runat="server" Text="Continue" OnClick="OnClick" />
  </form>
</body>
</html>
