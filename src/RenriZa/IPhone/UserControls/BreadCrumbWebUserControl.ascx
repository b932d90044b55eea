<%@ Control Language="C#" AutoEventWireup="true" Inherits="Decisions.IPhoneWebApp.UserControls.BreadCrumbWebUserControl" %>
<div class="breadcrumb"><a class="up" href="<%= PreviousFolderUrl %>">&lt;</a>
  <asp:Repeater ID="rpParentFolders" runat="server">
    <ItemTemplate><a href="<%# _links[Container.ItemIndex + _links.Length - BreadCrumbsCount] %>"><%# Server.HtmlEncode((string)Container.DataItem) %></a></ItemTemplate>
    <SeparatorTemplate> / </SeparatorTemplate>
  </asp:Repeater>
</div>
