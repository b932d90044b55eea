/*
 * Downloads the http or https image named by the image parameter and returns it re-encoded as PNG.
 * Before downloading, the host is resolved, and the request is refused with 400 if any resolved
 * address is internal, unless the URL points at this server's own port and local address. Content
 * that is not an image fails when it is decoded into a Bitmap instead of being passed on.
 */
using System;
using System.Linq;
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
            // The server fetches no address of its own or of its private networks, other than this site itself.
            IPAddress[] addresses = Dns.GetHostAddresses(imageUri.DnsSafeHost);
            // A URL counts as this site only when its port, including a scheme default such as
            // 443, equals SERVER_PORT and every resolved address equals LOCAL_ADDR.
            bool thisSite = imageUri.Port.ToString() == context.Request.ServerVariables["SERVER_PORT"] && addresses.All(a => a.ToString() == context.Request.ServerVariables["LOCAL_ADDR"]);
            if (!thisSite && addresses.Any(IsInternal))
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
                        // Saving again as PNG makes the bytes match the image/png content type,
                        // whatever format was downloaded.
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

        /// <summary>Loopback, unspecified, private, shared and link-local addresses (IPv4 and IPv6).</summary>
        private static bool IsInternal(IPAddress address)
        {
            if (address.IsIPv4MappedToIPv6) address = address.MapToIPv4();
            byte[] b = address.GetAddressBytes();
            // For IPv6 this covers loopback, ::, fe80::/10, fec0::/10 and fc00::/7, the last by
            // masking off the lowest bit of the first byte.
            if (b.Length == 16)
                return IPAddress.IsLoopback(address) || address.Equals(IPAddress.IPv6Any) || address.IsIPv6LinkLocal || address.IsIPv6SiteLocal || (b[0] & 0xFE) == 0xFC;
            // 172 with a second byte of 16–31 matches, so 172.31 is internal and 172.32 is not;
            // 100 with a second byte of 64–127 also matches.
            return b[0] == 127 || b[0] == 0 || b[0] == 10 || (b[0] == 172 && (b[1] & 0xF0) == 16) || (b[0] == 192 && b[1] == 168)
                || (b[0] == 169 && b[1] == 254) || (b[0] == 100 && (b[1] & 0xC0) == 64);
        }
    }
}
