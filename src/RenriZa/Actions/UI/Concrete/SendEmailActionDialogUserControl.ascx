<%@ Control Language="C#" AutoEventWireup="true" LinePragmas="false" Inherits="RenriZa.Actions.UI.Concrete.SendEmailActionDialogUserControl" %>
<div class="dialog">
  <h3><%= _title %></h3>
  <label><%= _description %></label>
  <asp:Button ID="btnOK" runat="server" />
  <asp:Button ID="btnCancel" runat="server" />
</div>
