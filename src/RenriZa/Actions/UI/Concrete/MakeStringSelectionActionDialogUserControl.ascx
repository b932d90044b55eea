<%@ Control Language="C#" AutoEventWireup="true" LinePragmas="false" Inherits="RenriZa.Actions.UI.Concrete.MakeStringSelectionActionDialogUserControl" %>
<div class="dialog">
  <h3><%= _title %></h3>
  <label><%= _description %></label>
  <asp:DropDownList ID="ddSelection" runat="server" Visible="false" />
  <asp:ListBox ID="lbSelection" runat="server" Visible="false" />
  <asp:RadioButtonList ID="rbSelection" runat="server" Visible="false" />
  <asp:Button ID="btnOK" runat="server" />
  <asp:Button ID="btnCancel" runat="server" />
</div>
