<%@ Control Language="C#" AutoEventWireup="true" LinePragmas="false" Inherits="RenriZa.Actions.UI.Concrete.GetTitleDescriptionAndFileActionDialogUserControl" %>
<div class="dialog">
  <h3><%= _title %></h3>
  <label><%= _description %></label>
  <asp:TextBox ID="tbTitle" runat="server" />
  <asp:TextBox ID="tbDescription" runat="server" TextMode="MultiLine" />
  <asp:FileUpload ID="fuUpload" runat="server" />
  <asp:Button ID="btnOK" runat="server" />
  <asp:Button ID="btnCancel" runat="server" />
</div>
