/*
 * Serves one page's content: "view.html" returns the page's HTML from the content service, and any
 * other name returns the stored file bytes of that page's resource. The request is then ended
 * either way.
 */
using DecisionsFramework.Data.DataTypes;
using System.Web;

namespace RenriZa.CMSRouting
{
    public class ResourceHandler : IHttpHandler
    {
        private const string DEFAULT_VIEW_CONTENT_PAGE = "view.html";

        private readonly string pageId;
        private readonly string resourceName;
        private readonly DecisionsFramework.Log log = new DecisionsFramework.Log(typeof(ResourceHandler));

        public ResourceHandler(string pageId, string resourceName)
        {
            if (string.IsNullOrEmpty(pageId))
                throw new System.ArgumentException("pageId cannot be null nor empty", "pageId");
            if (string.IsNullOrEmpty(resourceName))
                throw new System.ArgumentException("resourceName cannot be null nor empty", "resourceName");

            this.pageId = pageId;
            this.resourceName = resourceName;
        }

        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(System.Web.HttpContext context)
        {

            // The name comparison ignores case, so "VIEW.HTML" also gets the page HTML.
            if (string.Compare(resourceName, DEFAULT_VIEW_CONTENT_PAGE, true) == 0)
            {
                log.LogDebug(null, "getting view content for page '{0}'", pageId);
                string content = CMSHelper.Instance.ContentService.GetContentData(RenriZa.Code.UserContextHolder.GetCurrentUserContext(), pageId);
                if (content != null)
                {
                    context.Response.ContentType = RenriZa.Code.MimeTypesHolder.MimeTypes["html"];
                    context.Response.Write(content);
                }
                else
                    log.LogError(null, string.Format("no content was returned for page '{0}'", pageId));
            }
            else
            {
                log.LogDebug(null, "getting resource '{0}' in page '{1}'", resourceName, pageId);
                FileData content = CMSHelper.Instance.ContentService.GetFileContent(RenriZa.Code.UserContextHolder.GetCurrentUserContext(), pageId, resourceName);
                // A missing file or empty contents writes nothing and logs nothing, so the client
                // gets an empty response.
                if (content != null && content.Contents != null)
                {
                    // Example: "Logo.PNG" gives "png" as the MIME lookup key; an unknown extension
                    // leaves the default content type.
                    string ext = System.IO.Path.GetExtension(resourceName).TrimStart(new char[] { '.' }).ToLower();
                    if (RenriZa.Code.MimeTypesHolder.MimeTypes.ContainsKey(ext))
                        context.Response.ContentType = RenriZa.Code.MimeTypesHolder.MimeTypes[ext];
                    // Bytes go straight to the output stream, so binary files such as images are
                    // written as stored.
                    context.Response.OutputStream.Write(content.Contents, 0, content.Contents.Length);
                }
            }
            context.ApplicationInstance.CompleteRequest();
        }
    }
}
