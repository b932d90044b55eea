<%@ Control Language="C#" AutoEventWireup="true" LinePragmas="false" Inherits="RenriZa.Actions.UI.Concrete.FolderEntityBrowseSearchActionDialogUserControl" %>
<div class="dialog">
  <h3><%= _title %></h3>
  <label><%= _description %></label>
  <asp:TextBox ID="tbSearch" runat="server" />
  <asp:Button ID="btnSearch" runat="server" Text="Search" CausesValidation="false" />
  <asp:RadioButtonList ID="rbListFoundItems" runat="server" />
  <asp:Button ID="btnOK" runat="server" />
  <asp:Button ID="btnCancel" runat="server" />
</div>
