<%@ Page Language="C#" AutoEventWireup="false" Inherits="Decisions.Web.EntityHandler" %>
<!DOCTYPE html>
<html>
<head><title>Entity</title></head>
<body>
  <form id="form1" runat="server">
    <object data="data:application/x-silverlight-2," type="application/x-silverlight-2" width="100%" height="100%">
      <param name="initParams" value="<asp:Literal ID="initParams" runat="server" Mode="Encode" />" />
    </object>
  </form>
</body>
</html>
