<%@ Control Language="C#" AutoEventWireup="true" LinePragmas="false" Inherits="RenriZa.Actions.UI.Concrete.MakeMultiSelectionActionDialogUserControl" %>
<div class="dialog">
  <h3><%= _title %></h3>
  <label><%= _description %></label>
  <asp:CheckBoxList ID="cbListSelection" runat="server" />
  <asp:Button ID="btnOK" runat="server" />
  <asp:Button ID="btnCancel" runat="server" />
</div>
