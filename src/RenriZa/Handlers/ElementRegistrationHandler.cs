/*
 * Either the ElementRegistration with the given id is serialized to XML with
 * DataContractSerializer and zipped, or, when isConfigData is present, the element's raw
 * configuration bytes are zipped. The zipped MemoryStream is kept in the ASP.NET cache and written
 * out as an attachment. The response is marked publicly cacheable for a day.
 */
using System;
using System.Web;
using System.Xml;
using System.Runtime.Serialization;
using Ionic.Zip;
using RenriZa.Code;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using System.Text;
using System.IO;

namespace RenriZa.Handlers
{
   /// <summary>
   /// Serves one configuration element, or its raw data, as a zip, cached per id, flag, timespan and
   /// user.
   /// </summary>
   public class ElementRegistrationHandler : IHttpHandler
   {
      public void ProcessRequest(HttpContext context)
      {
         // Service clients are set up before the ConfigurationStorage calls below.
         ServiceClientsAspNetHelper.Setup();


         context.Response.Cache.SetCacheability(HttpCacheability.Public);
         context.Response.Cache.SetMaxAge(TimeSpan.FromDays(1));
         // The ETag is the same constant for every id, timespan and user.
         context.Response.Cache.SetETag("\"static\"");

         String id = context.Request.QueryString["id"];

         String timeSpan = context.Request.QueryString["timespan"];
         double timeSpanDouble = 0;
         // Dots are removed before parsing, so "1.5" is read as 15; the number is only tested for
         // being positive, and the raw text is what goes into the file name and cache key. A
         // missing value, "0" or "abc" throws below.
         if (!String.IsNullOrEmpty(timeSpan))
            Double.TryParse(timeSpan.Replace(".", ""), out timeSpanDouble);
         if (String.IsNullOrEmpty(timeSpan) || timeSpanDouble <= 0)
         {
            throw new Exception("timespan param is not passed correctly, which will not load the data");

         }

         String isConfigData = context.Request.QueryString["isConfigData"];


         MemoryStream ms = null;
         // A missing id makes Replace throw. For example, id "{ab-cd}" with timespan "7" gives
         // "abcd.7".
         string fileName = id.Replace("{", "").Replace("}", "").Replace("-", "") + "." + timeSpan;
         // The key names the user, so what was fetched under one user's rights is served to that user only.
         string configDataCacheKey = String.Format("{0}.{1}.{2}.{3}.comp", id, isConfigData, timeSpan, context.User.Identity.Name);

         if (context.Cache[configDataCacheKey] != null)
         {
            // The cached stream is reused as it is; the XML or raw data is not fetched again for
            // this key.
            ms = context.Cache[configDataCacheKey] as MemoryStream;
         }
         if (ms == null)
         {
            ms = new MemoryStream();

            var sw = new StringWriter();
            XmlWriter xw = new XmlTextWriter(sw);

            // Only a missing isConfigData selects the XML path; any value, even an empty one,
            // selects raw data.
            if (isConfigData == null)
            {

               var config = ServicesHolder.ConfigurationStorageServiceClient.GetByID(UserContextHolder.GetCurrentUserContext(), id);
               var dcs = new DataContractSerializer(typeof(ElementRegistration));
               dcs.WriteObject(xw, config);

               using (ZipFile zip = new ZipFile())
               {
                  zip.CompressionLevel = Ionic.Zlib.CompressionLevel.BestSpeed;
                  // UTF-8 keeps every character of the element.
                  zip.AddEntry(fileName, sw.ToString(), System.Text.Encoding.UTF8);
                  zip.Save(ms);
               }
            }
            else
            {
               // Raw data entries are named like "abcd.7.data", and this name is also the download
               // name.
               fileName += ".data";
               byte[] configData = ServicesHolder.ConfigurationStorageServiceClient.GetAnyConfigurationData(UserContextHolder.GetCurrentUserContext(), id);
               using (ZipFile zip = new ZipFile())
               {
                  zip.CompressionLevel = Ionic.Zlib.CompressionLevel.BestSpeed;
                  zip.AddEntry(fileName, configData);
                  zip.Save(ms);
               }
            }


         }

         // The stream is stored in the cache on every request, including cache hits; the cache drops it
         // after a day unused.
         context.Cache.Insert(configDataCacheKey, ms, null, System.Web.Caching.Cache.NoAbsoluteExpiration, TimeSpan.FromDays(1));

         // Output is not buffered, so the bytes are sent as they are written.
         context.Response.BufferOutput = false;

         context.Response.ContentType = "application/octet-stream";
         context.Response.AddHeader("content-disposition", string.Format("attachment; filename={0}", fileName));
         context.Response.AddHeader("content-transfer-encoding", "binary");
         // WriteTo writes the whole MemoryStream regardless of its Position, so one cached stream
         // can be served again and again and always matches this length.
         context.Response.AddHeader("Content-Length", ms.Length.ToString());
         ms.WriteTo(context.Response.OutputStream);
      }

      /// <summary>
      /// False means a new handler instance serves each request.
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
