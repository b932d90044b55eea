<%@ Page Language="C#" MasterPageFile="~/Frontend/CMS.master" Title="Site tree" %>
<asp:Content ContentPlaceHolderID="mainPlaceHolder" runat="server">
  <ul class="sitetree">
  <% foreach (var page in ((RenriZa.Frontend.CMS)Master).SubPages) { %>
    <li><a href="<%= page.Url %>"><%= Server.HtmlEncode(page.Name) %></a></li>
  <% } %>
  </ul>
</asp:Content>
