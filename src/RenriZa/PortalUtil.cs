/*
 * Produces the startup parameters and HTML embed markup for a Silverlight client page in the
 * current ASP.NET request. Each Build*InitParams method starts from the shared base dictionary
 * from SetupParams. It then adds values for its own page from the query string, HttpContext.Items
 * or session, and flattens the result with BuildStringParams into one comma-separated key=value
 * string. BuildSilverlightObjectBody places such a string, HTML-attribute-encoded, into the object
 * element's initParams. All methods read HttpContext.Current, so they need a live request, and the
 * default and designer builders also need session state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using RenriZa.Code;
using DecisionsFramework.ServiceLayer.Utilities;
using System.Web.Configuration;
using System.IO;
using System.Xml;
using System.ServiceModel;

namespace RenriZa
{
    internal static class PortalUtil
    {
        /// <summary>
        /// Adds the default-page values on top of the base set. elementType is always present,
        /// empty unless the query gives a non-empty one. Folder, page, theme and template are
        /// copied only when non-empty, and the query key folderid is stored as folderId.
        /// </summary>
        internal static string BuildDefaultInitParams()
        {
            Dictionary<string, string> initParams = SetupParams();
            initParams["elementType"] = string.Empty;

            if (!string.IsNullOrEmpty(HttpContext.Current.Request.QueryString["elementType"]))
            {
                initParams["elementType"] = HttpContext.Current.Request.QueryString["elementType"];
            }
            if (!string.IsNullOrEmpty(HttpContext.Current.Request.QueryString["folderid"]))
            {
                initParams["folderId"] = HttpContext.Current.Request.QueryString["folderid"];
            }
            if (!string.IsNullOrEmpty(HttpContext.Current.Request.QueryString["pageName"]))
            {
                initParams["pageName"] = HttpContext.Current.Request.QueryString["pageName"];
            }
            // Checked after pageName, so when both spellings give a non-empty value, the value
            // read here is the one kept.
            if (!string.IsNullOrEmpty(HttpContext.Current.Request.QueryString["pagename"]))
            {
                initParams["pageName"] = HttpContext.Current.Request.QueryString["pagename"];
            }
            if (!string.IsNullOrEmpty(HttpContext.Current.Request.QueryString["theme"]))
            {
                initParams["theme"] = HttpContext.Current.Request.QueryString["theme"];
            }
            if (!string.IsNullOrEmpty(HttpContext.Current.Request.QueryString["templateId"]))
            {
                initParams["templateId"] = HttpContext.Current.Request.QueryString["templateId"];
            }
            // The ASP.NET session ID and the session's start and stop colours are always added,
            // and Convert.ToString turns a missing session entry into an empty string. A request
            // without session state fails here.
            initParams["aspNetSessionId"] = HttpContext.Current.Session.SessionID;
            initParams["startcolor"] = Convert.ToString(HttpContext.Current.Session["StartColor"]);
            initParams["stopcolor"] = Convert.ToString(HttpContext.Current.Session["StopColor"]);
            
            // noUserLock is added only for a DecisionsIdentity whose CanBeLocked is false; for any
            // other identity the key is left out rather than set to false.
            if (HttpContext.Current.User.Identity is DecisionsIdentity && !((DecisionsIdentity) HttpContext.Current.User.Identity).CanBeLocked)
                initParams["noUserLock"] = bool.TrueString;
            
            return BuildStringParams(initParams);
        }

        /// <summary>
        /// Builds designer parameters. Every query-string key not already set by SetupParams is
        /// copied, so the query can add keys but cannot replace base values such as context or
        /// fetcher. elementType and action then come from HttpContext.Items and overwrite any query
        /// value; a missing item yields null, which BuildStringParams writes as an empty value.
        /// </summary>
        internal static string BuildDesignerInitParams()
        {
            Dictionary<string, string> initParams = SetupParams();
            foreach (string Skey in HttpContext.Current.Request.QueryString.Keys)
            {
                if (!initParams.ContainsKey(Skey))
                    initParams[Skey] = HttpContext.Current.Request.QueryString[Skey];
            }
            initParams["elementType"] = (string)HttpContext.Current.Items["elementType"];
            initParams["action"] = (string)HttpContext.Current.Items["action"];
            if (HttpContext.Current.Items.Contains("flowId"))
            {
                initParams["flowId"] = (string)HttpContext.Current.Items["flowId"];
            }
            // stepTrackingId is read only when flowTrackingId is present in Items; on its own it
            // is ignored.
            if (HttpContext.Current.Items.Contains("flowTrackingId"))
            {
                initParams["flowTrackingId"] = (string)HttpContext.Current.Items["flowTrackingId"];
                if (HttpContext.Current.Items.Contains("stepTrackingId"))
                    initParams["stepTrackingId"] = (string)HttpContext.Current.Items["stepTrackingId"];
            }
            // Always set to "true", overriding any same-named query-string key copied above.
            initParams["InputsFromParameters"] = "true";

            // Width and height are added only when present in Items, and Convert.ToString lets
            // numeric items be accepted.
            if (HttpContext.Current.Items.Contains("minWidth"))
                initParams["minWidth"] = Convert.ToString(HttpContext.Current.Items["minWidth"]);
            if (HttpContext.Current.Items.Contains("minHeight"))
                initParams["minHeigth"] = Convert.ToString(HttpContext.Current.Items["minHeight"]);

            // The session colours are set last, so they replace any startcolor or stopcolor copied
            // from the query string.
            initParams["startcolor"] = Convert.ToString(HttpContext.Current.Session["StartColor"]);
            initParams["stopcolor"] = Convert.ToString(HttpContext.Current.Session["StopColor"]);
            
            return BuildStringParams(initParams);
        }

        /// <summary>
        /// Builds entity-page parameters from the query string, copying each one only when
        /// non-empty. entityId takes precedence: contextId is added only when entityId is missing
        /// or empty, so at most one of the two is sent.
        /// </summary>
        internal static string BuildEntityInitParams(){
            Dictionary<string, string> initParams = SetupParams();

            if (!string.IsNullOrEmpty(HttpContext.Current.Request.QueryString["entityId"]))
            {
                initParams["entityId"] = HttpContext.Current.Request.QueryString["entityId"];
            }
            else if (!string.IsNullOrEmpty(HttpContext.Current.Request.QueryString["contextId"]))
            {
                initParams["contextId"] = HttpContext.Current.Request.QueryString["contextId"];
            }
            if (!string.IsNullOrEmpty(HttpContext.Current.Request.QueryString["host"]))
            {
                initParams["host"] = HttpContext.Current.Request.QueryString["host"];
            }
            if (!string.IsNullOrEmpty(HttpContext.Current.Request.QueryString["actionUniqueName"]))
            {
                initParams["actionUniqueName"] = HttpContext.Current.Request.QueryString["actionUniqueName"];
            }
            if (!string.IsNullOrEmpty(HttpContext.Current.Request.QueryString["isGlobal"]))
            {
                initParams["isGlobal"] = HttpContext.Current.Request.QueryString["isGlobal"];
            }
            if (!string.IsNullOrEmpty(HttpContext.Current.Request.QueryString["entityTypeName"]))
            {
                initParams["entityTypeName"] = HttpContext.Current.Request.QueryString["entityTypeName"];
            }
            if (!string.IsNullOrEmpty(HttpContext.Current.Request.QueryString["elementType"]))
            {
                initParams["elementType"] = HttpContext.Current.Request.QueryString["elementType"];
            }
            if (!string.IsNullOrEmpty(HttpContext.Current.Request.QueryString["action"]))
            {
                initParams["action"] = HttpContext.Current.Request.QueryString["action"];
            }
            if (!string.IsNullOrEmpty(HttpContext.Current.Request.QueryString["folderId"]))
            {
                initParams["folderId"] = HttpContext.Current.Request.QueryString["folderId"];
            }
            if (!string.IsNullOrEmpty(HttpContext.Current.Request.QueryString["templateId"]))
            {
                initParams["templateId"] = HttpContext.Current.Request.QueryString["templateId"];
            }
            return BuildStringParams(initParams);
        }

        /// <summary>
        /// Joins entries as key=value separated by commas, in the dictionary's enumeration order,
        /// and a null value becomes empty. Example: {a: "1,2", b: null} gives "a=1%2C2,b=". An
        /// equals sign in a value is left as is.
        /// </summary>
        internal static string BuildStringParams(Dictionary<string,string> initParams)
        {
            StringBuilder initString = new StringBuilder();
            foreach (KeyValuePair<string,string> item in initParams)
            {
                if (initString.Length > 0)
                    initString.Append(",");
                // A comma in a key or value, or an equals sign in a key, is escaped so that each
                // entry stays one parameter.
                initString.AppendFormat("{0}={1}", item.Key.Replace(",", "%2C").Replace("=", "%3D"), (item.Value ?? "").Replace(",", "%2C"));
            }
            return initString.ToString();
        }

        /// <summary>
        /// Builds the base parameters that every builder shares. The serialized user context is
        /// fetched first; if that throws, the error is logged and rethrown, so no parameter string
        /// is produced without it.
        /// </summary>
        internal static Dictionary<string, string> SetupParams()
        {
            AbstractUserContext context = UserContextHolder.GetCurrentUserContext();
            Dictionary<string, string> initParams = new Dictionary<string, string>();
            try
            {
                initParams["context"] = AccountUtilities.GetSessionValueForUserContext(context, true);
            }
            catch (Exception e)
            {
                new DecisionsFramework.Log(typeof(PortalUtil)).LogError(null, e, "error logging in.");
                throw;
            }

            // The fetcher URL depends on the request scheme: http and https each use their own
            // helper, and any other scheme throws NotSupportedException.
            string host = HttpContext.Current.Request.Url.GetComponents(UriComponents.Host, UriFormat.Unescaped);

            string scheme = HttpContext.Current.Request.Url.GetComponents(UriComponents.Scheme, UriFormat.Unescaped);
            if (scheme == "http")
            {
                initParams["fetcher"] = ServiceClientsAspNetHelper.GetHttpFetcherURL(host);
            }
            else if (scheme == "https")
            {
                initParams["fetcher"] = ServiceClientsAspNetHelper.GetHttpsFetcherURL(host);
            }
            else
                throw new NotSupportedException("not supported scheme " + scheme);

            // Both URLs start with scheme and server, including a non-default port, followed by
            // the application path; themeHandler appends /SLUI/ThemeHandler.ashx to that base.
            initParams["themeHandler"] = HttpContext.Current.Request.Url.GetComponents(UriComponents.SchemeAndServer, UriFormat.Unescaped) + HttpContext.Current.Request.ApplicationPath + "/SLUI/ThemeHandler.ashx";
            initParams["baseURL"] = HttpContext.Current.Request.Url.GetComponents(UriComponents.SchemeAndServer, UriFormat.Unescaped) + HttpContext.Current.Request.ApplicationPath;

            // The logging and profiler flags default to "false" when the app setting is absent,
            // and profilerInterval defaults to an empty string.
            initParams["profiler"] = WebConfigurationManager.AppSettings["EnableClientsProfiler"] ?? "false";
            initParams["profilerInterval"] = WebConfigurationManager.AppSettings["ProfilerIntervalInSeconds"] ?? "";
            initParams["LogFatal"] = WebConfigurationManager.AppSettings["LogFatal"] ?? "false";
            initParams["LogError"] = WebConfigurationManager.AppSettings["LogError"] ?? "false";
            initParams["LogWarn"] = WebConfigurationManager.AppSettings["LogWarn"] ?? "false";
            initParams["LogInfo"] = WebConfigurationManager.AppSettings["LogInfo"] ?? "false";
            initParams["LogDebug"] = WebConfigurationManager.AppSettings["LogDebug"] ?? "false";
            string quotaDialogSource = WebConfigurationManager.AppSettings["QuotaDialogSource"];
            // Added only when the setting is non-empty. Its value is appended directly after /SLUI
            // on the same base URL, with no separator inserted.
            if (!string.IsNullOrEmpty(quotaDialogSource))
                initParams["quotaDialogSource"] = HttpContext.Current.Request.Url.GetComponents(UriComponents.SchemeAndServer, UriFormat.Unescaped) +
                    HttpContext.Current.Request.ApplicationPath + "/SLUI" + quotaDialogSource;

            // XmlConvert produces culture-independent text, such as lowercase true or false for
            // booleans.
            initParams["UseClientFastCall"] = System.Xml.XmlConvert.ToString(ServerConfiguration.ServerConfigurationClient.GetServerConfiguration().UseClientFastCall);
            initParams["ShowUnhandledExceptionDialog"] = System.Xml.XmlConvert.ToString(ServerConfiguration.ServerConfigurationClient.GetServerConfiguration().ShowUnhandledExceptionDialog);
            initParams["ClientStorageQuota"] = System.Xml.XmlConvert.ToString(ServerConfiguration.ServerConfigurationClient.GetServerConfiguration().ClientStorageQuota);

            // studioLogin is sent only when ForceStudio equals "true" exactly. The comparison is
            // case-sensitive, so True or TRUE do not enable it.
            if (HttpContext.Current.Request.QueryString["ForceStudio"] != null && HttpContext.Current.Request.QueryString["ForceStudio"] == "true")
            {
                initParams["studioLogin"] = "true";

            }

            return initParams;
        }

        /// <summary>
        /// Returns the object element markup for the Silverlight plug-in, followed by a hidden
        /// history iframe. slPath is prefixed directly to SilverBin/silverdark.xap, with no
        /// separator added.
        /// </summary>
        internal static string BuildSilverlightObjectBody(string slPath, string initParams, bool enableGpuAcceleration, string cultureName, Func<string,string> pathResolver)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("<object id=\"silverlightObject\" data=\"data:application/x-silverlight-2,\" type=\"application/x-silverlight-2\" width=\"100%\" height=\"100%\">");
            builder.Append("<param name=\"enablehtmlaccess\" value=\"true\" />");
            builder.AppendFormat("<param name=\"source\" value=\"{0}SilverBin/silverdark.xap\" />", slPath);
            builder.Append("<param name=\"onError\" value=\"onSilverlightError\" />");
            builder.Append("<param name=\"background\" value=\"white\" />");
            builder.Append("<param name=\"minRuntimeVersion\" value=\"5.0.61118.0\" />");
            builder.Append("<param name=\"autoUpgrade\" value=\"true\" />");
            builder.Append("<param name=\"windowless\" value=\"false\" />");
            builder.Append("<param name=\"enableAutoZoom\" value=\"false\" />");
            
            // GPU acceleration follows the caller's flag and is written as lowercase true or
            // false.
            builder.AppendFormat("<param name=\"enableGPUAcceleration\" value=\"{0}\" />", enableGpuAcceleration ? "true" : "false");
            // The splash-screen parameter is added only when SilverStarter.xaml exists on disk
            // under ~/SLUI. Its URL comes from pathResolver when one is given, otherwise from
            // slPath plus /SilverStarter.xaml.
            if (File.Exists(HttpContext.Current.Server.MapPath("~/SLUI/SilverStarter.xaml")))
                builder.AppendFormat("<param name=\"splashscreensource\" value='{0}' />",
                    pathResolver != null ? pathResolver("~/SLUI/SilverStarter.xaml") : $"{slPath}/SilverStarter.xaml");

            builder.Append("<param name=\"onSourceDownloadProgressChanged\" value=\"onSourceDownloadProgressChanged\" />");
            builder.Append("<param name=\"onLoad\" value=\"pluginLoaded\" />");
            // The parameter string is HTML-attribute-encoded because it sits inside a
            // single-quoted attribute and can carry arbitrary query-string text.
            builder.AppendFormat("<param name=\"initParams\" value='{0}' />", HttpUtility.HtmlAttributeEncode(initParams));
            builder.AppendFormat("<param name=\"uiCulture\" value=\"{0}\" />", cultureName);
            // The install link uses https or http to match whether the current request arrived
            // over a secure connection.
            builder.AppendFormat("<a href=\"{0}://go.microsoft.com/fwlink/?LinkID=149156&v=5.0.61118.0\" style=\"text-decoration: none\">", HttpContext.Current.Request.IsSecureConnection ? "https" : "http");
            // Without a pathResolver, the medallion image src is the literal path
            // ~/css/images/SLMedallion_ENU.png, left unresolved.
            builder.AppendFormat("<img src='{0}' alt=\"Get Microsoft Silverlight\" style=\"border-style: none\"/></a>", pathResolver!=null ? pathResolver("~/SLUI/css/images/SLMedallion_ENU.png") : "~/css/images/SLMedallion_ENU.png");
            builder.Append("</object><iframe id=\"_sl_historyFrame\" style=\"visibility: hidden; height: 0px; width: 0px;border: 0px\"></iframe>");
            return builder.ToString();
        }
        
    }
}
