<%@ Page Language="C#" Inherits="RenriZa.Director" %>
<!DOCTYPE html>
<html>
<head><title>Redirecting</title>
<script type="text/javascript">
  function RedirectPortal(url, query, instance, serverPath) {
    window.location.href = url + '/' + instance + '/' + (serverPath ? serverPath + '/' : '') + query;
  }
</script>
</head>
<body>
  <form id="form1" runat="server"></form>
</body>
</html>
