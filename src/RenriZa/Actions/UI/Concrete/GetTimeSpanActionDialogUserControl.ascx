<%@ Control Language="C#" AutoEventWireup="true" LinePragmas="false" Inherits="RenriZa.Actions.UI.Concrete.GetTimeSpanActionDialogUserControl" %>
<div class="dialog">
  <h3><%= _title %></h3>
  <label><%= _description %></label>
  <asp:TextBox ID="tbDays" runat="server" /> days
  <asp:CustomValidator ID="ccvalDays" runat="server" ControlToValidate="tbDays" ValidateEmptyText="true" ErrorMessage="Days: a whole number" />
  <asp:TextBox ID="tbHours" runat="server" /> hours
  <asp:CustomValidator ID="ccvalHours" runat="server" ControlToValidate="tbHours" ValidateEmptyText="true" ErrorMessage="Hours: a whole number" />
  <asp:TextBox ID="tbMinutes" runat="server" /> minutes
  <asp:CustomValidator ID="ccvalMinutes" runat="server" ControlToValidate="tbMinutes" ValidateEmptyText="true" ErrorMessage="Minutes: a whole number" />
  <asp:TextBox ID="tbSeconds" runat="server" /> seconds
  <asp:CustomValidator ID="ccvalSeconds" runat="server" ControlToValidate="tbSeconds" ValidateEmptyText="true" ErrorMessage="Seconds: a whole number" />
  <asp:Button ID="btnOK" runat="server" />
  <asp:Button ID="btnCancel" runat="server" />
</div>
