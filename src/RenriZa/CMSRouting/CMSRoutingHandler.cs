/*
 * Routes requests under "~/sites/" to the right handler: CMSRoute splits the path into a page site
 * path and a resource name, sends the editor pages and CSS to their own handlers, and otherwise
 * asks the content service for the page ID and serves the named resource of that page. CMSHelper
 * is a shared instance holding the service clients that the route and the handlers use. The route
 * handlers either compile an aspx page from its virtual path or carry the parsed values into an
 * IHttpHandler that writes the response.
 */
using System;
using RenriZa.Code;
using System.Web.Routing;

namespace RenriZa.CMSRouting
{
	public class CMSHelper
	{
        public const string SITES_DIRECTORY_NAME = "sites";

        /// <summary>
        /// Lazily created on first access and then shared by all callers.
        /// </summary>
        private static CMSHelper instance;
        public static CMSHelper Instance
        {
            get
            {
                if (instance == null)
                    instance = new CMSHelper();
                return instance;
            }
        }

        private DecisionsFramework.ServiceLayer.Services.CMS.Content.ContentServiceClient contentService = new DecisionsFramework.ServiceLayer.Services.CMS.Content.ContentServiceClient();
        public DecisionsFramework.ServiceLayer.Services.CMS.Content.ContentServiceClient ContentService
        {
            get
            {
                return contentService;
            }
        }

        DecisionsFramework.ServiceLayer.Services.Document.DocumentServiceClient documentServiceClient = new DecisionsFramework.ServiceLayer.Services.Document.DocumentServiceClient();
        public DecisionsFramework.ServiceLayer.Services.Document.DocumentServiceClient DocumentService
        {
            get
            {
                return documentServiceClient;
            }
        }

        DecisionsFramework.ServiceLayer.Services.Comment.CommentServiceClient commentServiceClient = new DecisionsFramework.ServiceLayer.Services.Comment.CommentServiceClient();
        public DecisionsFramework.ServiceLayer.Services.Comment.CommentServiceClient CommentService
        {
            get
            {
                return commentServiceClient;
            }
        }

        DecisionsFramework.ServiceLayer.Services.Assignments.AssignmentServiceClient assignmentServiceClient = new DecisionsFramework.ServiceLayer.Services.Assignments.AssignmentServiceClient();
        public DecisionsFramework.ServiceLayer.Services.Assignments.AssignmentServiceClient AssignmentService
        {
            get
            {
                return assignmentServiceClient;
            }
        }

        DecisionsFramework.ServiceLayer.Services.Folder.FolderServiceClient folderServiceClient = new DecisionsFramework.ServiceLayer.Services.Folder.FolderServiceClient();
        public DecisionsFramework.ServiceLayer.Services.Folder.FolderServiceClient FolderService
        {
            get
            {
                return folderServiceClient;
            }
        }

        /// <summary>
        /// Strips the "~/sites/" prefix, then splits at the last "/". Example:
        /// "~/sites/site1/about/logo.png" gives pageSitePath "site1/about" and resourceName
        /// "logo.png". A trailing "/" or no "/" at all gives an empty resourceName, as in "site1/"
        /// or "site1", both giving pageSitePath "site1".
        /// </summary>
        public void ParseCMSUrl(string url, out string pageSitePath, out string resourceName)
        {
            if (url == null)
                throw new System.ArgumentNullException("url");
            // ToLower makes the prefix match case-insensitive; the constant is already lowercase.
            if (url.ToLower().StartsWith("~/" + SITES_DIRECTORY_NAME + "/"))
                url = url.Remove(0, ("~/" + SITES_DIRECTORY_NAME + "/").Length);
            int indexLastSeparator = url.LastIndexOf('/');
            if (indexLastSeparator != -1)
            {
                if (indexLastSeparator + 1 < url.Length)
                    resourceName = url.Substring(indexLastSeparator + 1, url.Length - (indexLastSeparator + 1));
                else
                    resourceName = "";
                url = url.Remove(indexLastSeparator, url.Length - indexLastSeparator);
            }
            else
                resourceName = "";
            pageSitePath = url;
        }

        /// <summary>
        /// Only for "~/cms/" URLs: the last segment is replaced by pageSitePath. Example:
        /// "~/CMS/EditPage.aspx" with "site1/about" gives "~/CMS/site1/about". Other URLs give
        /// null.
        /// </summary>
        public string ParseCMSUrl(string url, string pageSitePath)
        {
            if (url == null)
                throw new System.ArgumentNullException("url");


            if (url.ToLower().StartsWith("~/cms/"))
            {
                url = url.Remove(url.LastIndexOf("/"));
                return url + "/" + pageSitePath;
            }
            return null;
        }
    }

    //handler to render cms content
    class EditPageRoutingHandler : IRouteHandler
    {
        DecisionsFramework.Log log = new DecisionsFramework.Log(typeof(EditPageRoutingHandler));

        public System.Web.IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            try
            {
                // BuildManager compiles the page from its virtual path when needed and creates a
                // new instance per request.
                return (System.Web.Compilation.BuildManager.CreateInstanceFromVirtualPath("~/CMS/EditPage.aspx", typeof(System.Web.UI.Page)) as System.Web.UI.Page);
            }
            catch (System.Exception ex)
            {
                log.LogError(null, ex, "error instanciating aspx page EditPage.aspx");
                // Logged, then rethrown so ASP.NET still reports the failure.
                throw;
            }
        }
    }

    class EditContentPageRoutingHandler : IRouteHandler
    {
        DecisionsFramework.Log log = new DecisionsFramework.Log(typeof(EditContentPageRoutingHandler));

        public System.Web.IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            try
            {
                return (System.Web.Compilation.BuildManager.CreateInstanceFromVirtualPath("~/Frontend/EditContent.aspx", typeof(System.Web.UI.Page)) as System.Web.UI.Page);
            }
            catch (System.Exception ex)
            {
                log.LogError(null, ex, "error instanciating aspx page EditContent.aspx");
                throw;
            }
        }
    }

    class SiteTreePageRoutingHandler : IRouteHandler
    {
        DecisionsFramework.Log log = new DecisionsFramework.Log(typeof(EditPageRoutingHandler));

        public System.Web.IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            try
            {
                return (System.Web.Compilation.BuildManager.CreateInstanceFromVirtualPath("~/CMS/SiteTree.aspx", typeof(System.Web.UI.Page)) as System.Web.UI.Page);
            }
            catch (System.Exception ex)
            {
                log.LogError(null, ex, "error instanciating aspx page EditPage.aspx");
                throw;
            }
        }
    }

    /// <summary>
    /// No URL pattern is given to the base Route; matching is done entirely in GetRouteData.
    /// </summary>
    class CMSRoute : Route
    {
        public CMSRoute()
            : base(null, null)
        {

        }

        public override RouteData GetRouteData(System.Web.HttpContextBase httpContext)
        {
            DecisionsFramework.Log log = new DecisionsFramework.Log(typeof(RouteData));
            // App-relative, so it starts with "~/" whatever the application's virtual directory.
            string relPath = httpContext.Request.AppRelativeCurrentExecutionFilePath;
            // return null if we're not a match for the CMS frontend content
            if (!relPath.ToLower().StartsWith("~/" + CMSHelper.SITES_DIRECTORY_NAME + "/"))
                return null;
            log.LogDebug(relPath, "relPath contain cms", relPath);

            string pageSitePath;
            string resourceName;
            CMSHelper.Instance.ParseCMSUrl(relPath, out pageSitePath, out resourceName);
            log.LogDebug(resourceName, "resource name is", resourceName);
            log.LogDebug(pageSitePath, "pageSitePath name is", pageSitePath);
            if (string.IsNullOrEmpty(pageSitePath))
                return null;

            // The pageSitePath check covers "~/sites/EditContent.aspx", which has no further "/",
            // so the name ends up in pageSitePath and resourceName is empty.
            if (resourceName.Equals("EditContent.aspx", StringComparison.CurrentCultureIgnoreCase) || pageSitePath.Equals("EditContent.aspx", StringComparison.CurrentCultureIgnoreCase))
            {
                log.LogDebug(resourceName, "editcontent page opens up", resourceName);
                return new RouteData(this, new EditContentPageRoutingHandler());
            }       

            //Check for editpage
            if (resourceName.ToLower() == "editpage.aspx")
            {
                return new RouteData(this, new EditPageRoutingHandler());
            }

            //Check for sitetree
            if (resourceName.ToLower() == "sitetree.aspx")
            {
                return new RouteData(this, new SiteTreePageRoutingHandler());
            }

            //Check for css
            if (pageSitePath.ToLower().TrimStart('/').TrimEnd('/') == "css" && resourceName.ToLower().EndsWith(".css")) // MUST end in .css for this to trigger - otherwise we'll get an endless recursion
            {
                return new RouteData(this, new CssRoutingHandler(System.IO.Path.GetFileNameWithoutExtension(resourceName)));
            }

            //get PageID from the site path
            string pageId = CMSHelper.Instance.ContentService.GetPageIDFromSitePath(UserContextHolder.GetCurrentUserContext(), pageSitePath);
            if (pageId == null)
            {
                return new RouteData(this, new ErrorRoutingHandler("<h1>Error : Page not found</h1>"));
            }

            if (string.IsNullOrEmpty(resourceName))
            {
                // Example: "~/sites/site1/about/" finds the page but has no resource after the
                // last "/".
                return new RouteData(this, new ErrorRoutingHandler("<h1>Error : Invalid url, no page resource was specified</h1>"));
            }
            //everything else is a resource
            return new RouteData(this, new ResourceRoutingHandler(pageId, resourceName));
        }
    }

    /// <summary>
    /// Carries the page ID and resource name from the route to a new ResourceHandler, and checks
    /// them as that handler's constructor does.
    /// </summary>
    class ResourceRoutingHandler : IRouteHandler
    {
        private string pageId;
        private string resourceName;

        public ResourceRoutingHandler(string pageId, string resourceName)
        {
            if (string.IsNullOrEmpty(pageId))
                throw new System.ArgumentException("pageId cannot be null", "pageId");
            if (string.IsNullOrEmpty(resourceName))
                throw new System.ArgumentException("resourceName cannot be null", "resourceName");

            this.pageId = pageId;
            this.resourceName = resourceName;
        }

        public System.Web.IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            return new ResourceHandler(pageId, resourceName);
        }
    }

    class CssRoutingHandler : IRouteHandler
    {
        private string cssName;

        public CssRoutingHandler(string cssName)
        {
            if (string.IsNullOrEmpty(cssName))
                throw new System.ArgumentException("cssName cannot be null", "cssName");

            this.cssName = cssName;
        }

        public System.Web.IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            return new CssHandler(cssName);
        }
    }

    class ErrorRoutingHandler : IRouteHandler
    {
        private string errorMessage;

        public ErrorRoutingHandler(string errorMessage)
        {
            this.errorMessage = errorMessage;
        }

        public System.Web.IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            return new ErrorProviderHandler(errorMessage);
        }

        /// <summary>
        /// Writes the fixed HTML message as the whole response body and ends the request.
        /// </summary>
        private class ErrorProviderHandler : System.Web.IHttpHandler
        {
            private string errorMessage;
            public ErrorProviderHandler(string errorMessage)
            {
                this.errorMessage = errorMessage;
            }

            public bool IsReusable
            {
                get { return false; }
            }

            public void ProcessRequest(System.Web.HttpContext context)
            {
                context.Response.Write(errorMessage);
                // CompleteRequest skips the remaining pipeline events, so nothing else is appended
                // to the response.
                context.ApplicationInstance.CompleteRequest();
            }
        }
    }
}
