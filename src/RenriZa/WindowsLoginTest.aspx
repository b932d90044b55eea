<%@ Page Language="C#" Inherits="RenriZa.WindowsLoginTest" %>
<!DOCTYPE html>
<html>
<head><title>Windows sign-in test</title></head>
<body>
  <p>Context user: <%= GetContextMethod() %></p>
  <p>REMOTE_USER: <%= GetRemoteUserVariable() %></p>
</body>
</html>
