<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenriZa.SL.Default" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
  <form id="form1" runat="server">
    <div id="silverlightControlHost" data-sizing="<%= sizingBehavior %>" data-width="<%= widthForSizingBehavior %>" data-height="<%= heightForSizingBehavior %>"></div>
    <script type="text/javascript">
      document.getElementById('silverlightControlHost').innerHTML = document.getElementById('__slObjectBody').value;
    </script>
  </form>
</body>
</html>
