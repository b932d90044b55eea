<%@ Page Language="C#" MasterPageFile="~/Frontend/CMS.master" Title="Edit page" %>
<asp:Content ContentPlaceHolderID="mainPlaceHolder" runat="server">
  <% var cms = (RenriZa.Frontend.CMS)Master; %>
  <div class="actions" data-page="<%= cms.CurrentPageId %>" data-site="<%= cms.CurrentSiteId %>">
    <a href="<%= ResolveUrl("~/Frontend/CreatePage.aspx") %>?sitePath=<%= Server.UrlEncode(cms.GetSitepath()) %>&amp;CurrentSiteId=<%= cms.CurrentSiteId %>">New page</a>
    <a href="<%= ResolveUrl("~/Frontend/AddComment.aspx") %>?pageId=<%= cms.CurrentPageId %>">Add comment</a>
    <a href="<%= ResolveUrl("~/Frontend/AddAssignment.aspx") %>?pageId=<%= cms.CurrentPageId %>">Add assignment</a>
    <a href="<%= ResolveUrl("~/Frontend/FileAdd.aspx") %>?pageId=<%= cms.CurrentPageId %>">Add file</a>
  </div>
  <iframe src="view.html" width="100%" height="600"></iframe>
</asp:Content>
