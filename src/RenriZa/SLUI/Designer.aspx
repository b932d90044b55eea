<%@ Page Language="C#" AutoEventWireup="false" Inherits="Decisions.Web.DesignerHandler" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
  <form id="form1" runat="server">
    <div id="silverlightControlHost"></div>
    <script type="text/javascript">
      document.getElementById('silverlightControlHost').innerHTML = document.getElementById('__slObjectBody').value;
    </script>
  </form>
</body>
</html>
