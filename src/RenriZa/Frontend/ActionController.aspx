<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenriZa.Frontend.ActionController" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Action</title>
  <script type="text/javascript">
    function callViewPage() { window.parent.FboxClose(); }
  </script>
</head>
<body>
  <form id="frmMyForm" runat="server">
    <asp:Panel ID="pCustom" runat="server" />
  </form>
</body>
</html>
