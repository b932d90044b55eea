/*
 * Renders an image for an HTTP request with content type PNG. With svgFile, it first looks for
 * that SVG under the application folder, applies any width and height, and draws it to PNG. If the
 * file is not found or rendering throws, it asks the image service for a stored image with that id
 * at the parsed size. With documentId, it returns the image held in that document. Any other
 * failure is logged and answered with status 500.
 */
using System;
using System.Linq;
using System.Web;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Services.Image;
using RenriZa.Code;
using Svg;
using System.Drawing;
using System.IO;

namespace RenriZa.Handlers
{
   public class SvgImage : IHttpHandler
   {
      private Log log = new Log(typeof(SvgImage));

      public void ProcessRequest(HttpContext context)
      {
         Code.ServiceClientsAspNetHelper.Setup();

         try
         {
            context.Response.ContentType = "image/png";

            if (!string.IsNullOrWhiteSpace(context.Request.QueryString["svgFile"]))
            {
               string svgFile = context.Request.QueryString["svgFile"];

               //Take in width and height of constructed image
               int width;
               // A missing or non-numeric width or height becomes 0 for the stored-image lookup.
               if (!int.TryParse(context.Request.QueryString["width"], out width))
                  width = 0;
               int height;
               if (!int.TryParse(context.Request.QueryString["height"], out height))
                  height = 0;

               // Try the SVG file from the application folder first.
               try
               {
                  // ".svg" is appended when absent; e.g. "icons/add" becomes "icons/add.svg" under
                  // the application path.
                  String fullPath = Path.Combine(context.Request.PhysicalApplicationPath, svgFile + (svgFile.EndsWith(".svg") ? "" : ".svg"));
                  // Names that resolve outside the application folder, such as ones with "..", are
                  // never opened and go to the stored-image lookup instead.
                  if (IsInsideFolder(context.Request.PhysicalApplicationPath, fullPath) && File.Exists(fullPath))
                  {
                     var svgDocument = SvgDocument.Open(fullPath);

                     if (!string.IsNullOrWhiteSpace(context.Request.QueryString["width"]))
                        svgDocument.Width = int.Parse(context.Request.QueryString["width"]);
                     if (!string.IsNullOrWhiteSpace(context.Request.QueryString["height"]))
                        svgDocument.Height = int.Parse(context.Request.QueryString["height"]);

                     Bitmap bitmap = svgDocument.Draw();
                     bitmap.Save(context.Response.OutputStream, System.Drawing.Imaging.ImageFormat.Png);
                     // Returning here skips the stored-image fallback.
                     return;
                  }
               }
               catch (Exception ex)
               {
                  log.Error(ex);
               }

               // Otherwise fall back to the stored image with that id.
               var storedImageClient = new DecisionsFramework.ServiceLayer.Services.Image.ImageServiceClient();
               var storedImageBytes = storedImageClient.GetStoredImageByIdWithSize(UserContextHolder.GetCurrentUserContext(), svgFile, width, height);
               // The service bytes are written unchanged under the PNG content type set above.
               context.Response.OutputStream.Write(storedImageBytes, 0, storedImageBytes.Length);
            }
            else if (!string.IsNullOrWhiteSpace(context.Request.QueryString["documentId"]))
            {
               // Statement objects store the image using the documentId; get the image in that document
               string documentId = context.Request.QueryString["documentId"];
               var imageClient = new DecisionsFramework.ServiceLayer.Services.Image.ImageServiceClient();
               var imageBytes = imageClient.GetImageFromDocument(UserContextHolder.GetCurrentUserContext(), documentId);
               context.Response.OutputStream.Write(imageBytes, 0, imageBytes.Length);
            }
         }
         catch (Exception e)
         {
            log.Error(e);
            Helper.SendResponseCode(context, 500, e.ToString());
         }
      }

      /// <summary>
      /// Both paths go through GetFullPath, so ".." segments are resolved before comparing. The
      /// trailing separator keeps a sibling such as "C:\app2" from matching the root "C:\app". The
      /// comparison ignores case.
      /// </summary>
      private static bool IsInsideFolder(String folder, String path)
      {
         String root = Path.GetFullPath(folder);
         if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            root += Path.DirectorySeparatorChar;
         return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
      }

      /// <summary>
      /// One instance may serve many requests; its only field is the logger.
      /// </summary>
      public bool IsReusable
      {
         get
         {
            return true;
         }
      }
   }
}
