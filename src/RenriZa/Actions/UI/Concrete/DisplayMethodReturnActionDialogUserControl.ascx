<%@ Control Language="C#" AutoEventWireup="true" LinePragmas="false" Inherits="RenriZa.Actions.UI.Concrete.DisplayMethodReturnActionDialogUserControl" %>
<div class="dialog">
  <h3><%= _title %></h3>
  <p class="message"><%= Server.HtmlEncode(_message) %></p>
  <asp:Button ID="btnClose" runat="server" />
</div>
