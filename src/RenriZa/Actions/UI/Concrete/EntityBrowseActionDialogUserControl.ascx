<%@ Control Language="C#" AutoEventWireup="true" LinePragmas="false" Inherits="RenriZa.Actions.UI.Concrete.EntityBrowseActionDialogUserControl" %>
<div class="dialog">
  <h3><%= _title %></h3>
  <table>
    <asp:Repeater ID="rpEntity" runat="server">
      <HeaderTemplate><tr><asp:Repeater ID="rpHeader" runat="server"><ItemTemplate><th><%# Server.HtmlEncode(Convert.ToString(Container.DataItem)) %></th></ItemTemplate></asp:Repeater></tr></HeaderTemplate>
      <ItemTemplate><tr><asp:Repeater ID="rpItem" runat="server"><ItemTemplate><td><%# Server.HtmlEncode(Convert.ToString(Container.DataItem)) %></td></ItemTemplate></asp:Repeater></tr></ItemTemplate>
    </asp:Repeater>
  </table>
  <asp:Button ID="btnClose" runat="server" />
</div>
