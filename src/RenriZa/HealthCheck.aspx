<%@ Page Language="C#" Inherits="RenriZa.HealthCheck" %>
<!DOCTYPE html>
<html>
<head><title>Health check</title></head>
<body>
  <form id="form1" runat="server">
    <asp:ScriptManager runat="server" EnablePageMethods="true" />
    <h1>Health check</h1>
    <p>Authentication mode: <%= GetAuthMode() %></p>
    <p>Virtual path: <%= GetVirtualPath() %></p>
    <h2>File system</h2>
    <ul>
    <% foreach (var unit in TryToGetFSHealthData().FSHealth) { %>
      <li><%= Server.HtmlEncode(unit.Name) %> (<%= Server.HtmlEncode(unit.Path) %>): <%= unit.IsHealthy ? "healthy" : "unhealthy" %> <%= Server.HtmlEncode(unit.Message) %></li>
    <% } %>
    </ul>
    <p>Simulate an outage for <asp:TextBox ID="tbOutTimeInSeconds" runat="server" Text="60" /> seconds
      <asp:Button ID="simOutageButton" runat="server" Text="Simulate outage" OnClick="simOutage_Click" /></p>
  </form>
</body>
</html>
