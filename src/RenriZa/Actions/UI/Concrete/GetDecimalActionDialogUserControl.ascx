<%@ Control Language="C#" AutoEventWireup="true" LinePragmas="false" Inherits="RenriZa.Actions.UI.Concrete.GetDecimalActionDialogUserControl" %>
<div class="dialog">
  <h3><%= _title %></h3>
  <label><%= _description %></label>
  <asp:TextBox ID="textBox" runat="server" />
  <asp:CustomValidator ID="ccvalDate" runat="server" ControlToValidate="textBox" ValidateEmptyText="true" ErrorMessage="Enter a number" />
  <asp:Button ID="btnOK" runat="server" />
  <asp:Button ID="btnCancel" runat="server" />
</div>
