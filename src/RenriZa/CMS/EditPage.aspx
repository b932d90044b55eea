<%@ Page Language="C#" MasterPageFile="~/Frontend/CMS.master" Title="Edit page" %>
<asp:Content ContentPlaceHolderID="mainPlaceHolder" runat="server">
  <% var cms = (RenriZa.Frontend.CMS)Master; %>
  <div class="actions" data-page="<%= cms.CurrentPageId %>" data-site="<%= cms.CurrentSiteId %>">
    <a target="fbox" onclick="OpenFacebox()" href="<%= ResolveUrl("~/Frontend/CreatePage.aspx") %>?sitePath=<%= Server.UrlEncode(cms.GetSitepath()) %>&amp;CurrentSiteId=<%= cms.CurrentSiteId %>">New page</a>
    <a target="fbox" onclick="OpenFacebox()" href="<%= ResolveUrl("~/Frontend/AddComment.aspx") %>?pageId=<%= cms.CurrentPageId %>">Add comment</a>
    <a target="fbox" onclick="OpenFacebox()" href="<%= ResolveUrl("~/Frontend/AddAssignment.aspx") %>?pageId=<%= cms.CurrentPageId %>">Add assignment</a>
    <a target="fbox" onclick="OpenFacebox()" href="<%= ResolveUrl("~/Frontend/FileAdd.aspx") %>?pageId=<%= cms.CurrentPageId %>">Add file</a>
  </div>
  <%-- The pop-ups open in this frame and end by calling the functions below. --%>
  <iframe id="fbox" name="fbox" width="100%" height="300" style="display: none"></iframe>
  <script type="text/javascript">
    function OpenFacebox() { document.getElementById('fbox').style.display = ''; }
    function CancleCloseFacebox() { document.getElementById('fbox').style.display = 'none'; }
    function FboxClose() { CancleCloseFacebox(); window.location.reload(); }
    function UrlUpdate(url) { window.location = url; }
  </script>
  <iframe src="view.html" width="100%" height="600"></iframe>
</asp:Content>
