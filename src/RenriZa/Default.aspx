<%@ Page Language="C#" AutoEventWireup="false" Inherits="Decisions.Web.Default" %>
<!DOCTYPE html>
<html>
<head><title>RenriZa</title></head>
<body>
  <form id="form1" runat="server">
    <object data="data:application/x-silverlight-2," type="application/x-silverlight-2" width="100%" height="100%">
      <param id="enableGPUAcceleration" runat="server" name="enableGPUAcceleration" value="true" />
    </object>
  </form>
</body>
</html>
