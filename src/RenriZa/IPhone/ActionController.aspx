<%@ Page Language="C#" AutoEventWireup="true" Inherits="Decisions.IPhoneWebApp.ActionController" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>Action</title>
  <script type="text/javascript">
    var DECISIONS = { dialog_boxes: { hideActiveModalBox: function () { } } };
  </script>
</head>
<body>
  <form id="frmMyForm" runat="server">
    <asp:Panel ID="pCustom" runat="server" />
  </form>
</body>
</html>
