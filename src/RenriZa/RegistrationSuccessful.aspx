<%@ Page Language="C#" Inherits="RenriZa.RegistrationSuccessful" %>
<!DOCTYPE html>
<html>
<head><title>Registration successful</title><link id="lnk" runat="server" rel="icon" href="favicon.ico" /></head>
<body>
  <form id="form1" runat="server">
    <asp:Label ID="Label1" runat="server" Text="Your account has been registered. Check your e-mail for the link that confirms it." />
  </form>
</body>
</html>
