<%@ Page Language="C#" Inherits="RenriZa.Error" %>
<!DOCTYPE html>
<html>
<head><title>Error</title></head>
<body>
  <form id="form1" runat="server">
    <asp:ScriptManager runat="server" EnablePageMethods="true" />
    <h1><asp:Label ID="Company_Name" runat="server" /></h1>
    <h2><asp:Label ID="lblMessageTitle" runat="server" /></h2>
    <div id="RetryMsgContainer" runat="server" visible="false">
      <asp:Label ID="RetryingMsgFirstLabel" runat="server" Text="Retrying in " /><asp:Label ID="RetryingCounterLabel" runat="server" Text="10" /><asp:Label ID="RetryingMsgLastLabel" runat="server" Text=" seconds." />
    </div>
    <table>
      <tr id="Tr1" runat="server"><td>
        <asp:Button ID="ShowDetailsButton" runat="server" Text="Show details" OnClientClick="document.getElementById('error_message_container').style.display='block';return false;" />
        <asp:HyperLink ID="SupportContactButton" runat="server" NavigateUrl="javascript:PageMethods.SendSupport(function(m){document.getElementById('SendSupportMessage').innerHTML=m;})" Text="Send to support" />
        <asp:Button ID="RetryButton" runat="server" Text="Retry" Visible="false" OnClientClick="location.reload();return false;" />
        <asp:Button ID="LoginButton" runat="server" Text="Sign in" PostBackUrl="~/Login.aspx" />
      </td></tr>
    </table>
    <asp:Label ID="SendSupportMessage" runat="server" ClientIDMode="Static" />
    <asp:HiddenField ID="BaseUrlLable" runat="server" />
    <asp:Literal ID="litLog" runat="server" />
    <pre id="error_message_container" runat="server" clientidmode="Static" style="display:none"></pre>
  </form>
</body>
</html>
