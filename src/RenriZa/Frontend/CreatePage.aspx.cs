/*
 * Code-behind for the popup that creates a new CMS page under a chosen parent. On every request,
 * including postbacks, Page_Load calls SetupCreatePage to resolve the sitePath query value to a
 * page ID and edit context, then reloads the templates; the dropdown is filled only on the first
 * request. The create button runs CreatePages, which validates the form, picks the parent ID from
 * the checked radio button, creates the page through the content service and replaces _sitePath
 * with the new page's site path. On success, the click handler turns that path into an
 * EditPage.aspx URL and passes it to the parent window through a registered script; otherwise the
 * error text is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Serialization;
using RenriZa.CMSRouting;
using RenriZa.Code;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Services.CMS.Content;
using DecisionsFramework.ServiceLayer.Services.CMS.Editing;
using DecisionsFramework.ServiceLayer.Services.CMS.Templates;
using Newtonsoft.Json;

namespace RenriZa.Frontend
{
    // Popup to CreatePage

    public partial class CreatePage : System.Web.UI.Page
    {
        readonly Log _log = new Log("popUp Create Page");
        private PageReference[] _path;
        private string _pageId;
        /// <summary>
        /// Sub-page references built from the edit context, each linking to the sub-page name plus
        /// "/EditPage.aspx".
        /// </summary>
        private PageReference[] _subpages;

        protected string _sitePath;
        private PageTemplate[] _templates;
        protected void Page_Load(object sender, EventArgs e)
        {
            // Hidden at the start of every request, so a message from an earlier failed attempt
            // disappears unless the click handler shows it again.
            errorlog.Visible = false;
            // Must also run on postbacks: button events fire after Load, and CreatePages reads
            // _pageId, which is set here.
            SetupCreatePage();
            _templates = new ContentServiceClient().GetAllTemplates(UserContextHolder.GetCurrentUserContext());
            // Items are added on the first request only; postbacks get them back from view state.
            if (!IsPostBack)
                foreach (var pageTemplate in _templates)
                {
                    // The text is the template's entity name, and the value is its PageTemplateId,
                    // which CreatePages reads through SelectedValue.
                    var item = new ListItem(pageTemplate.EntityName, pageTemplate.PageTemplateId);
                    selectPageTemplate.Items.Add(item);
                }

            // Shows the last path segment, the current page's name: for "Site/About" it shows
            // "About". It stays empty when no path was built.
            lblPathLength.Text = (_path != null && _path.Length > 0) ? _path[_path.Length - 1].Name : "";

        }

        /// <summary>
        /// Follows the same lookup steps as the master page's SetupProperty, but takes the site
        /// path from the sitePath query value and keeps the results in fields instead of in
        /// session.
        /// </summary>
        public void SetupCreatePage()
        {
            _sitePath = Request.QueryString["sitePath"];
            _log.LogDebug(null, "getting Page Id for site Path '{0}'", _sitePath);

            //obtain the pageId from the PathTranslation layer
            _pageId = CMSHelper.Instance.ContentService.GetPageIDFromSitePath(UserContextHolder.GetCurrentUserContext(),_sitePath);
            //log the pageId
            _log.LogDebug(null, "pageId = '{0}'", _pageId ?? "<null>");

            if (string.IsNullOrEmpty(_pageId))
            {
                _log.LogError(null, "pageId is null or empty. Site path does not exists.");
                Response.Write("<h2>Invalid request. Page not found!</h2>");
                Response.Close();
            }
            else
            {
                // get the editcontext of the page
                _log.LogDebug(null, "getting Page Edit Context for page '{0}'", _pageId);
                var editContext = new ContentServiceClient().GetEditContext(UserContextHolder.GetCurrentUserContext(), _pageId);

                if (editContext == null)
                {
                    _log.LogError(null, "no edit context was returned from GetEditContext.");
                    Response.Write("<h2>Page does not exists Invalid request!</h2>");
                    Response.Close();
                }
                else if (editContext.SiteRootFolderPath == null)
                {
                    _log.LogError(null, "SiteRootFolderPath was not passed in.");
                    Response.Write("<h2>SiteRootFolderPath was not passed in</h2>");
                    Response.Close();
                }
                else
                {
                    // set the SubPages to the click able list in the side bar
                    _subpages = editContext.SubPages.Select(s => new PageReference { Name = s, Url = s + "/EditPage.aspx" }).ToArray();
                    _path = GetPathParts(_sitePath) ?? new PageReference[0];
                }
            }
        }

        /// <summary>
        /// Builds the same relative links as the master page: for "A/B" it gives "../EditPage.aspx"
        /// for A and "EditPage.aspx" for B.
        /// </summary>
        private PageReference[] GetPathParts(string path)
        {
            var pathParts = path.Split('/', '\\');
            var index = 0;
            var list = new List<PageReference>();
            foreach (var part in pathParts)
            {
                var reference = new PageReference();
                reference.Name = part;
                string url = "";
                for (int i = 0; i < pathParts.Length - index - 1; i++)
                {
                    url = url + "../";
                }
                url = url + "EditPage.aspx";
                index++;
                reference.Url = url;
                list.Add(reference);
            }
            return list.ToArray();
        }

        protected void btnCreate_Click(object sender, EventArgs e)
        {
            var createPagesStatus = CreatePages();
            // A null or empty status means success; any other value is a message for the user.
            if (String.IsNullOrEmpty(createPagesStatus))
            {
                // At this point _sitePath holds the new page's path, because CreatePages replaced
                // it. For example, "/Site/New/" becomes "~/sites/Site/New/EditPage.aspx", which is
                // then made absolute under the application root.
                var newPath = VirtualPathUtility.ToAbsolute(string.Format("~/sites/{0}/EditPage.aspx", _sitePath.TrimStart('/').TrimEnd('/')));
                txtPageName.Text = newPath;
                // Calls UrlUpdate in the parent window with the new URL prefixed by "../..".
                // JavaScriptStringEncode escapes the path so it stays inside the quoted script
                // string.
                Page.ClientScript.RegisterClientScriptBlock(GetType(), "UrlUpdate", "<script>window.parent.UrlUpdate('../.." + HttpUtility.JavaScriptStringEncode(newPath) + "')</script>");
            }
            else
            {
                errorlog.Visible = true;
                errorlog.Text = "Error: " + createPagesStatus;
            }
        }
        /// <summary>
        /// Returns null on success or a message describing the first failed step. On success it
        /// also overwrites _sitePath with the created page's site path, which btnCreate_Click
        /// relies on.
        /// </summary>
        private string CreatePages()
        {
            // Trim(',') strips only leading and trailing commas; commas inside the text are kept.
            var name = txtPageName.Text.Trim(',');
            var description = txtPageDescription.Text.Trim(',');
            // Split on commas below, with each piece trimmed: "a, b,,c" yields "a", "b", "", "c",
            // and an empty box yields a single empty keyword.
            var keywords = txtPageKeywords.Text.Trim(',');
            var templateId = selectPageTemplate.SelectedValue;

            if (String.IsNullOrEmpty(name))
                return "Name cannot be empty";

            string parentId;
            // The radio buttons are checked in this order, and the first checked one decides the
            // parent; each choice needs a non-empty ID.
            if (radioTopLevel.Checked)
            {
                // For a top-level page, the parent is the site folder whose ID arrives in the
                // CurrentSiteId query value.
                parentId = Request.QueryString["CurrentSiteId"];
                if (string.IsNullOrEmpty(parentId))
                    return "hidden input currentSiteId has no value";
            }
            else if (radioCurrentPage.Checked)
            {
                parentId = _pageId;
                if (string.IsNullOrEmpty(parentId))
                    return "hidden input currentPageId has no value";
            }
            else if (radioCreateunder.Checked)
            {
                // The parent ID comes from the hidden field txtCreateunderpageId rather than from
                // the visible text box.
                parentId = txtCreateunderpageId.Value;
                if (string.IsNullOrEmpty(parentId))
                    return "hidden input createunderPageId has no value";
            }
            else
                return "No Parent was specified for new folder";


            // parse the keywords into a list.
            var keywordList = new List<string>();

            (keywords ?? "").Split(',').ToList().ForEach(s => keywordList.Add(s.Trim()));

            // create page and get pageId
            string newPageId=string.Empty;
            _log.LogDebug(null, "creating new page '{0}'", name);
            // Service exceptions are logged and turned into a status message, so the click handler
            // shows them instead of failing the request.
            try
            {
                newPageId = CMSHelper.Instance.ContentService.CreatePage(UserContextHolder.GetCurrentUserContext(), parentId, name, description, templateId, keywordList.ToArray());
            }
            catch (Exception ex)
            {
               _log.LogError(ex, "error creating new page");
                return "Error creating new page. Details : " + ex.Message;
            }
            if (string.IsNullOrEmpty(newPageId))
                return "No page id was returned from CreatePage api";

            //after pageId is obtained get the new path for the created page.

            _log.LogDebug(null, "getting site path for page '{0}'", newPageId);
            try
            {
                // Replaces the incoming site path with the new page's path, which the click
                // handler then uses to build the redirect URL.
                _sitePath = CMSHelper.Instance.ContentService.GetSitePathFromPageID(UserContextHolder.GetCurrentUserContext(), newPageId);
            }
            catch (Exception ex)
            {
                _log.LogError(ex, string.Format("error getting path from new page '{0}'", newPageId));
                return "Error getting path of new page. Details : " + ex.Message;
            }
            // An empty path is treated as a failure, so the click handler never builds a URL from
            // it.
            if (string.IsNullOrEmpty(_sitePath))
                return "No path was returned from GetSitePathFromPageID api.";
            return null;
        }
    }
}
