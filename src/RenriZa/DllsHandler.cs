/*
 * Serves the web install's DLLs from the service fetcher. With no dllName in the query string, it
 * writes the XML-serialized list of available files. With a dllName, it requires a timespan value,
 * serializes that DLL's file data to XML, zips it as a single entry and streams the zip as an
 * attachment. Zipped results are kept in the ASP.NET cache under a key built from the name and
 * timespan, with a one-day sliding expiration.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using RenriZa.Code;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Services.ServiceManagement;
using Ionic.Zip;
using Ionic.Zlib;
using System.Text;

namespace RenriZa
{
    public class DllsHandler : System.Web.IHttpHandler
    {
        public void ProcessRequest(System.Web.HttpContext context)
        {
            // Service clients must be set up before the fetcher client is requested in either
            // branch below.
            ServiceClientsAspNetHelper.Setup();

            context.Response.Cache.SetCacheability(System.Web.HttpCacheability.Public);
            context.Response.Cache.SetMaxAge(TimeSpan.FromDays(30));
            // The same constant ETag and 30-day public caching apply to both the list response and
            // the DLL responses.
            context.Response.Cache.SetETag("\"static\"");

            var dllName = context.Request.QueryString["dllName"];
            MemoryStream memStreamSource = null;

            // no Dll name, sent back all of the dll names
            if (String.IsNullOrEmpty(dllName))
            {
                var fileData = DecisionsFramework.ServiceClientFactory.GetInstance().GetServiceFetcherClient().GetDLLList(InstallType.Web);
                XmlSerializer serializer = new XmlSerializer(typeof(DecisionsFramework.Data.DataTypes.FileInfoData[]));
                StringWriter sw = new StringWriter();
                XmlWriter writer = new XmlTextWriter(sw);
                serializer.Serialize(writer, fileData);

                context.Response.Write(sw.ToString());
            }
            else
            {
                var timespan = context.Request.QueryString["timespan"];
                if (String.IsNullOrEmpty(timespan))
                    throw new Exception("timespan is not passed to load Dlls");

                // get the loaded dlls timespan
                // the name is partially based upon the timespan, so different users get the right version from the cache
                var key = String.Format("{0}{1}.comps", dllName, timespan);
                // Key example: dllName "A.dll" with timespan "123" gives "A.dll123.comps". That
                // string is also the zip entry name and the download file name.
                if (context.Cache[key] != null)
                {
                    memStreamSource = context.Cache[key] as MemoryStream;
                }

                if (memStreamSource == null)
                {
                    var fileData = DecisionsFramework.ServiceClientFactory.GetInstance().GetServiceFetcherClient().GetDLL(dllName, InstallType.Web);

                    XmlSerializer serializer = new XmlSerializer(typeof(DecisionsFramework.Data.DataTypes.FileData));
                    StringWriter sw = new StringWriter();
                    XmlWriter writer = new XmlTextWriter(sw);
                    serializer.Serialize(writer, fileData);

                    memStreamSource = new MemoryStream();
                    // The zip holds one entry, named after the key, containing the XML text
                    // written in Encoding.Default with the fastest compression level.
                    using (ZipFile zip = new ZipFile())
                    {
                        zip.CompressionLevel = CompressionLevel.BestSpeed;
                        zip.AddEntry(key, sw.ToString(), Encoding.Default);
                        zip.Save(memStreamSource);
                    }
                }

                // cache the results (dropped after a day unused)
                context.Cache.Insert(key, memStreamSource, null, System.Web.Caching.Cache.NoAbsoluteExpiration, TimeSpan.FromDays(1));

                // send it to the UI
                context.Response.BufferOutput = false;
                context.Response.ContentType = "application/octet-stream";
                context.Response.AddHeader("content-disposition", string.Format("attachment; filename={0}", key));
                context.Response.AddHeader("content-transfer-encoding", "binary");
                // Content-Length comes from the whole stream length, and WriteTo copies the whole
                // buffer regardless of the stream's current position, so a cached stream can be
                // sent again.
                context.Response.AddHeader("Content-Length", memStreamSource.Length.ToString());
                memStreamSource.WriteTo(context.Response.OutputStream);
            }
        }

        public bool IsReusable
        {
            get
            {
                // Returning false makes ASP.NET create a new handler instance for each request.
                return false;
            }
        }
    }
}
