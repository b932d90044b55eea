/*
 * Streams the theme document named by the "documentid" query value as image/png. A missing id, or
 * any exception from the theme service, produces an empty response with the same content type
 * instead of an error.
 */
using System.Web;
using DecisionsFramework.ServiceLayer.Services.Theme;

namespace RenriZa
{
    public class ImageHandler : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            byte[] imageData = null;
            try
            {
                string documentId = context.Request.QueryString["documentid"];
                if (!string.IsNullOrEmpty(documentId))
                {
                    ThemeServiceClient themeService = new ThemeServiceClient();
                    imageData = themeService.GetDocumentData(documentId);

                    
                }
            }
            catch
            {
                //we are probably not signed in!
                imageData = null;
            }
            // The PNG content type is set unconditionally, whatever the stored document contains.
            context.Response.ContentType = "image/png";
            if (imageData != null)
            {
                context.Response.OutputStream.Write(imageData, 0, imageData.Length);
            }

            context.Response.Flush();
        }

        /// <summary>
        /// Returning false means a new handler instance serves each request.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
