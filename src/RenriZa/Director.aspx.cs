/*
 * Sends the browser on to the portal through client script instead of a server redirect. The
 * request's query string, with any instancename key removed, is passed along with the base URI,
 * the current instance name and, when the server configuration marks a Studio server, the path
 * "studio". All four values are JavaScript-string-encoded and passed to RedirectPortal in a
 * startup script. A cookie named InSession with the value true is added to the response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Serialization;
using System.IO;
using DecisionsFramework.Data.DataTypes;
using Ionic.Zip;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using DecisionsFramework.ServiceLayer.Services.ServiceManagement;
using DecisionsFramework.ServiceLayer.Services.DataUsageLoggingService;
using DecisionsFramework.Exception;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Utilities.Encryption;
using DecisionsFramework.ServiceLayer.Utilities;
using RenriZa.ServerConfiguration;
using DecisionsFramework.Utilities.Data;
using DecisionsFramework.Design;
using DecisionsFramework.ServiceLayer.Services.Portal;
using DecisionsFramework;
using DecisionsFramework.Utilities.Data.Json;
using DecisionsFramework.Security;

namespace RenriZa
{
    public partial class Director : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            PortalRedirect();
        }

        private void PortalRedirect()
        {
            string url = Helper.GetBaseUri();
            string query = string.Empty;

            if (Request.Url.PathAndQuery.Contains("?"))
            {
                var pathAndQuery = Request.Url.PathAndQuery;
                // The substring keeps the '?' itself, so query looks like "?a=1&instancename=x".
                query = pathAndQuery.Substring(pathAndQuery.IndexOf("?", StringComparison.OrdinalIgnoreCase));
            }

            if (!string.IsNullOrEmpty(query))
            {
                // RemoveQueryStringByKey needs an absolute URI, so the bare query is placed on a
                // throwaway host and only the Query part is read back. For example,
                // "?a=1&instancename=x" gives "?a=1", and removing the only key gives an empty
                // Query.
                var customUrl = string.Format("http://dummyurl/{0}", query);
                var urlWithoutInstanceName = RemoveQueryStringByKey(customUrl, "instancename");
                query = new Uri(urlWithoutInstanceName).Query;
            }

            string currentInstanceName = Helper.GetCurrentInstanceName();
            Response.Cookies.Add(new HttpCookie("InSession", "true"));

            var serverConfig = ServerConfigurationClient.GetServerConfiguration(false, false);
            string serverPath = null;
            if (serverConfig != null)
            {
                // serverPath stays null on other server types or when there is no configuration;
                // JavaScriptStringEncode turns null into an empty string.
                if (serverConfig.ServerType == ServerType.Studio)
                    serverPath = "studio";
            }

            string script = String.Format("RedirectPortal('{0}','{1}','{2}','{3}');",
                HttpUtility.JavaScriptStringEncode(url),
                HttpUtility.JavaScriptStringEncode(query),
                HttpUtility.JavaScriptStringEncode(currentInstanceName),
                HttpUtility.JavaScriptStringEncode(serverPath));

            Page.ClientScript.RegisterStartupScript(Page.GetType(), "checkHTML", script, true);
        }

        public static string RemoveQueryStringByKey(string url, string key)
        {
            var uri = new Uri(url);
            var newQueryString = HttpUtility.ParseQueryString(uri.Query);
            newQueryString.Remove(key);

            var pagePath = uri.GetLeftPart(UriPartial.Path);
            // The collection's ToString re-encodes the remaining pairs; with no keys left, the
            // result is the path alone, without a '?'.
            return newQueryString.Count > 0 ? String.Format("{0}?{1}", pagePath, newQueryString) : pagePath;
        }
    }
}
