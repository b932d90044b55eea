/*
 * Serializes the default theme fragments as XML into the response, for local requests only. Remote
 * callers get an HTTP 403 exception. When ThemeUtils returns null, the response body stays empty.
 */
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using DecisionsFramework.ServiceLayer.Services.Theme;

namespace RenriZa
{
    public class InternalThemeHandler : IHttpHandler 
    {
        
        public void ProcessRequest(HttpContext context)
        {
            if (!context.Request.IsLocal)
            {
                throw new HttpException(403, "This handler can be used only local");
            }
            
            var defaultTheme = ThemeUtils.GetDefaultThemeFragments();

            if (defaultTheme != null)
            {
                // The writer wraps Response.Output. Flush pushes the serialized XML through before
                // the using block disposes the writer.
                using (var writer = XmlWriter.Create(context.Response.Output))
                {
                    var serializer = new XmlSerializer(typeof(Theme));
                    serializer.Serialize(writer, defaultTheme);

                    writer.Flush();
                }
            }
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
