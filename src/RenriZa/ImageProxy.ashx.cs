using System;
using System.Web;
using System.Web.SessionState;
using System.Net;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace RenriZa
{
    /// <summary>
    /// Summary description for ImageProxy
    /// </summary>
    public sealed class ImageProxy : IHttpHandler
    {

        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            string url = context.Request["image"];

            Uri imageUri = new Uri(url);
            if (imageUri.Scheme != Uri.UriSchemeHttp && imageUri.Scheme != Uri.UriSchemeHttps)
            {
                throw new HttpException((int)HttpStatusCode.BadRequest, "Bad Request");
            }

            WebClient wc = new WebClient();
            Byte[] downloadedData = wc.DownloadData(imageUri);

            using (MemoryStream ms = new MemoryStream(downloadedData, false))
            {
                using (Bitmap bmp = new Bitmap(ms))
                {
                    using (MemoryStream imageStream = new MemoryStream())
                    {
                        bmp.Save(imageStream, ImageFormat.Png);
                        downloadedData = imageStream.ToArray();
                    }
                }
            }

            context.Response.Headers["Content-Length"] = downloadedData.Length.ToString();
            context.Response.ContentType = "image/png";
            context.Response.BinaryWrite(downloadedData);
            context.Response.End();
        }
    }
}
