using System;
using System.Web;

namespace RenriZa.RewriteURL
{
	/// <summary>
	/// RewriteURL utilities for the URLRewriterModule
	/// </summary>
	internal class RewriterUtils
	{
        /// <summary>
        /// Rewrites the request to the specified URL
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sendToUrl"></param>
		internal static void RewriteUrl(HttpContext context, string sendToUrl) 
		{
            // Both outputs are discarded.
            string x, y;
			RewriteUrl(context, sendToUrl, out x, out y);
		}

        /// <summary>
        /// Rewrites the request to the specified URL
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sendToUrl"></param>
        /// <param name="sendToUrlLessQString"></param>
        /// <param name="filePath"></param>
		internal static void RewriteUrl(HttpContext context, string sendToUrl, out string sendToUrlLessQString, out string filePath)
		{
            /// append the current QueryString to the new URL.
			if(context.Request.QueryString.Count > 0) 
			{
				// The request's query string goes after the rule's parameters; for example,
				// /Login.aspx?InstanceName=acme with ?a=1 gives /Login.aspx?InstanceName=acme&a=1.
				if(sendToUrl.IndexOf('?') != -1)
					sendToUrl += "&" + context.Request.QueryString.ToString();
				else
					sendToUrl += "?" + context.Request.QueryString.ToString();
			}

			string queryString = string.Empty;
			sendToUrlLessQString = sendToUrl;
			// Uses > 0, so a URL starting with '?' keeps the whole string as its path.
			if(sendToUrl.IndexOf('?') > 0)
			{
				sendToUrlLessQString = sendToUrl.Substring(0, sendToUrl.IndexOf('?'));
				queryString = sendToUrl.Substring(sendToUrl.IndexOf('?') + 1);
			}

            filePath = string.Empty;
            filePath = context.Server.MapPath(sendToUrlLessQString);
            
            // The empty path-info argument drops any extra path info from the original request.
            context.RewritePath(sendToUrlLessQString, string.Empty, queryString);
		}
		#region ResolveUrl

        /// <summary>
		/// Determines the appropriate URL based on the current Request, an expected relative application URL path,
		/// and the type of URL coversion expected.
        /// </summary>
		/// <param name="appPath">The application path.</param>
        /// <param name="url">The URL to resolve.</param>
        /// <returns>The resolved URL.</returns>
        internal static string ResolveUrl(string appPath, string url) 
        {
            // Only URLs starting with '~' change. With appPath "/app", both "~/x" and "~x" give
            // "/app/x"; with appPath "/", "~/x" gives "/x".
            if (url.Length == 0 || url[0] != '~')
                return url;

            if (url.Length == 1)
                return appPath;
            if (url[1] == '/' || url[1] == '\\') 
            {
                if (appPath.Length > 1)
                    return appPath + "/" + url.Substring(2);
                else
                    return "/" + url.Substring(2);
            }
            else {
                    if (appPath.Length > 1)
                        return appPath + "/" + url.Substring(1);
                    else
                        return appPath + url.Substring(1);
            }
        }
		#endregion
    }
}
