/*
 * Writes one stylesheet, fetched by name from the content service for the current user, and then
 * ends the request; the name arrives without its ".css" extension.
 */
using System.Web;

namespace RenriZa.CMSRouting
{
    public class CssHandler : IHttpHandler
    {
        DecisionsFramework.Log log = new DecisionsFramework.Log(typeof(CssHandler));

        public bool IsReusable
        {
            get { return false; }
        }

        private string cssName;

        public CssHandler(string cssName)
        {
            if (string.IsNullOrEmpty(cssName))
                throw new System.ArgumentException("cssName cannot be null nor empty", "cssName");

            this.cssName = cssName;
        }
        public void ProcessRequest(HttpContext context)
        {
            log.LogDebug(null, "getting content for css '{0}'", cssName);
            string content = CMSHelper.Instance.ContentService.GetCssContent(RenriZa.Code.UserContextHolder.GetCurrentUserContext(), cssName);

            // When no content comes back, the error is logged and an empty response is sent
            // without a CSS content type.
            if (content != null)
            {
                context.Response.ContentType = RenriZa.Code.MimeTypesHolder.MimeTypes["css"];
                context.Response.Write(content);
            }
            else
                log.LogError(null, string.Format("no content was returned for css '{0}'", cssName));

            context.ApplicationInstance.CompleteRequest();
        }
    }
}
