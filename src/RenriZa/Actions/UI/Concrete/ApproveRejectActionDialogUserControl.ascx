<%@ Control Language="C#" AutoEventWireup="true" LinePragmas="false" Inherits="RenriZa.Actions.UI.Concrete.ApproveRejectActionDialogUserControl" %>
<div class="dialog">
  <h3><%= _title %></h3>
  <label><%= _description %></label>
  <asp:TextBox ID="txtNotes" runat="server" TextMode="MultiLine" />
  <asp:Label ID="lblError" runat="server" Visible="false" ForeColor="Red" Text="Notes are required" />
  <asp:Button ID="btnOK" runat="server" />
  <asp:Button ID="btnCancel" runat="server" />
</div>
