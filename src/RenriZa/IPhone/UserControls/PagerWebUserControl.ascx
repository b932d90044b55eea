<%@ Control Language="C#" AutoEventWireup="true" Inherits="Decisions.IPhoneWebApp.UserControls.PagerWebUserControl" %>
<div class="pager">
  <asp:Repeater ID="rpPages" runat="server">
    <ItemTemplate><%# (ElipsisAreNeeded((int)Container.DataItem) ? "<span>&#8230;</span>" : "") + string.Format("<{0} class=\"page\" {1}>{2}</{0}>", GetTag((int)Container.DataItem), GetUrl((int)Container.DataItem), Container.DataItem) %></ItemTemplate>
  </asp:Repeater>
</div>
