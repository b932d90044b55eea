/*
 * Resolves the requested URL to a CMS page and renders breadcrumb and sub-page navigation around
 * the page content. During Init, SetupProperty parses the site path from the request and looks up
 * the page ID and its edit context through the content service. It then fills Path and SubPages
 * and stores the edit context and related values in session. On the first request, Page_Load binds
 * Path to the breadcrumb repeater and builds the sub-page list from SubPages, so both depend on
 * Init having run first. When the page or its context cannot be found, an error heading is written
 * and the response is closed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Xml.Serialization;
using RenriZa.CMSRouting;
using RenriZa.Code;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.CMS.Content;
using DecisionsFramework.ServiceLayer.Services.CMS.Editing;
using DecisionsFramework.ServiceLayer.Services.CMS.Pages;
using DecisionsFramework.ServiceLayer.Services.CMS.Templates;
using DecisionsFramework.ServiceLayer.Services.Policy.Implementations;
using DecisionsFramework.ServiceLayer.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RenriZa.Frontend
{
    public partial class CMS : System.Web.UI.MasterPage
    {
        protected string errorMessage;
        private PageReference[] _path;
        /// <summary>
        /// Breadcrumb trail built by GetPathParts. The getter returns an empty array until
        /// SetupProperty assigns it, so binding and iteration need no null checks.
        /// </summary>
        public PageReference[] Path
        {
            get { return _path ?? new PageReference[0]; }
            set { _path = value; }
        }

        public string pageId;

        private PageReference[] _subpages;

        /// <summary>
        /// Sub-page links for the side bar. Like Path, the getter falls back to an empty array, so
        /// LoadSubPage simply emits an empty list when nothing was assigned.
        /// </summary>
        public PageReference[] SubPages
        {
            get { return _subpages ?? new PageReference[0]; }
            set { _subpages = value; }
        }

        private PageTemplate[] _templates;
        readonly Log log = new Log(typeof(CMS));

        public PageTemplate[] Templates
        {
            get { return _templates ?? new PageTemplate[0]; }
            set { _templates = value; }
        }

        public string CurrentPageId { get; set; }
        public string CurrentSiteId { get; set; }

        /// <summary>
        /// Init runs before Load, so Path, SubPages and the session values are already in place
        /// when Page_Load binds the controls.
        /// </summary>
        protected void Page_Init(object sender, EventArgs e)
        {
            // Setup the properties for the UI
            SetupProperty();
        }


        protected void Page_Load(object sender, EventArgs e)
        {
            // The user label and the navigation are built only on the first request; postbacks
            // skip the service call and the binding.
            if (!IsPostBack)
            {
                // grab the templates
                log.LogDebug(null, "getting list of templates");
                // Stored in the backing field so the Templates property exposes the list.
                _templates = new ContentServiceClient().GetAllTemplates(UserContextHolder.GetCurrentUserContext());
                // set the label for current user logged in.
                lblUser.Text = ((DecisionsPrincipal)HttpContext.Current.User).Identity.Name;

                LoadSubPage();

                repeaterPagePath.DataSource = Path.ToList();
                repeaterPagePath.DataBind();
            }
        }

        /// <summary>
        /// Adds one container to PlaceHolderSubPages, with one list item and link per sub page.
        /// pageIndex counts from 1, so only the item whose index equals SubPages.Length gets class
        /// "last"; with three sub pages, only the third does.
        /// </summary>
        private void LoadSubPage()
        {
            var pageIndex = 1;
            var pReferenceList = new HtmlGenericControl("ui");
            PlaceHolderSubPages.Controls.Add(pReferenceList);
            foreach(var pReference in SubPages)
            {
                var listItem = new HtmlGenericControl("li");
                pReferenceList.Controls.Add(listItem);
                listItem.Attributes.Add("class", SubPages.Length == pageIndex ? "last" : "");

                var aNode = new HtmlGenericControl("a");
                listItem.Controls.Add(aNode);
                aNode.Attributes.Add("href", pReference.Url);
                aNode.InnerText = pReference.Name;
                pageIndex++;
            }

        }


        /// <summary>
        /// Has three outcomes: the page ID is unknown, the edit context is missing or has no
        /// SiteRootFolderPath, or the properties and session keys are set. In each failure case, an
        /// error heading is written and the response is closed.
        /// </summary>
        public void SetupProperty()
        {
            //obtain site path from the request url
            var sitePath = GetSitepath();
            log.LogDebug(null, "getting Page Id for site Path '{0}'", sitePath);

            //obtain the pageId from the PathTranslation layer
            pageId = CMSHelper.Instance.ContentService.GetPageIDFromSitePath(UserContextHolder.GetCurrentUserContext(),sitePath);
            //log the pageId
            log.LogDebug(null, "pageId = '{0}'", pageId ?? "<null>" );

            if (string.IsNullOrEmpty(pageId))
            {
                log.LogError(null, "pageId is null or empty. Site path does not exists.");
                Response.Write("<h2>Invalid request. Page not found!</h2>");
                Response.Close();
            }
            else
            {

                //get the edit context of the page
                log.LogDebug(null, "getting Page Edit Context for page '{0}'", pageId);
                PageEditContext editContext = new ContentServiceClient().GetEditContext(UserContextHolder.GetCurrentUserContext(), pageId);
                
                if (editContext == null)
                {
                    log.LogError(null, "no edit context was returned from GetEditContext.");
                    Response.Write("<h2>Page does not exists Invalid request!</h2>");
                    Response.Close();
                }
                else if (editContext.SiteRootFolderPath == null)
                {
                    log.LogError(null, "SiteRootFolderPath was not passed in.");
                    Response.Write("<h2>SiteRootFolderPath was not passed in</h2>");
                    Response.Close();
                }
                else
                {
                    // set the SubPages to the click able list in the side bar
                    SubPages = editContext.SubPages.Select(s => new PageReference { Name = s, Url = s + "/EditPage.aspx" }).ToArray();
                    // Each path segment becomes a breadcrumb link that climbs back with "../" to
                    // that segment's EditPage.aspx.
                    Path = GetPathParts(sitePath) ?? new PageReference[0];
                    CurrentPageId = editContext.PageID;
                    CurrentSiteId = editContext.SiteFolderID;
                    // Base URL of the CMS folder, built by GetApplicationPath and kept in session
                    // under "currentPath".
                    Session["currentPath"] = GetApplicationPath() + "CMS/";
                    Session["pagePath"] = editContext.PageFolderPath;
                    Session["editContext"] = editContext;
                    Session["pageId"] = pageId;
                }
            }

        }

        /// <summary>
        /// Each segment's link climbs one "../" for each segment that follows it. For
        /// "Site/About/Team", the links are "../../EditPage.aspx", "../EditPage.aspx" and
        /// "EditPage.aspx". A leading slash produces an empty first segment, which gets its own
        /// entry.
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
        public string GetSitepath()
        {
            string sitePath = string.Empty;
            string filePath = string.Empty;
            // ParseCMSUrl splits the app-relative path of the executing file into a site path and
            // a file path; only the site path is used.
            CMSHelper.Instance.ParseCMSUrl(Request.AppRelativeCurrentExecutionFilePath, out sitePath, out filePath);
            return sitePath;
        }

        public string GetApplicationPath()
        {
            // The port is written only when it is not 80. Port 8080 adds ":8080" after the host,
            // while port 80 adds nothing; the application path and a trailing slash follow.
            return string.Format("{0}://{1}{2}{3}/",
                Request.Url.Scheme,
                Request.Url.Host,
                Request.Url.Port != 80 ? ":" + Request.Url.Port : string.Empty,
                Request.ApplicationPath);
        }
    }
}
