<%@ Control Language="C#" AutoEventWireup="true" LinePragmas="false" Inherits="RenriZa.Actions.UI.Concrete.SimpleActionDialogUserControl" %>
<div class="dialog">
  <asp:Label ID="lbMsg" runat="server" />
  <asp:Button ID="btnOK" runat="server" Text="OK" />
  <asp:Button ID="btnCancel" runat="server" Text="Cancel" />
</div>
