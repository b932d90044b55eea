<%@ Control Language="C#" AutoEventWireup="true" LinePragmas="false" Inherits="RenriZa.Actions.UI.Concrete.DownloadFileActionDialogUserControl" %>
<div class="dialog">
  <h3><%= _title %></h3>
  <asp:LinkButton ID="lbDownloadFile" runat="server" Text="Download File" />
  <asp:Button ID="btnClose" runat="server" />
</div>
