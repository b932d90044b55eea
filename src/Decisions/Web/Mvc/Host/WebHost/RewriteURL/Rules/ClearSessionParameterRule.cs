/*
 * Signs the user out when the URL carries a clearsession query parameter, then redirects to the
 * same URL without it. The rewrite pipeline calls IsMatch, which performs the whole sign-out as a
 * side effect, and GetProcessingInstruction always returns Stop.
 */
using System;
using System.Web;
using System.Web.SessionState;
using DecisionsFramework;
using RenriZa.RewriteURL;
using System.Web.Security;

namespace Decisions.Web.Mvc.Host.WebHost.RewriteURL.Rules
{
    public class ClearSessionParameterRule : IStartupRewriteRule
    {
        private const string CLEAR_SESSION_PARAM = "clearsession";

        private Log log = new Log("ClearInstanceNameCache");

        public string Name => "ClearSessionParameterRule";
        public int Order => 0;
        public Processing GetProcessingInstruction(RewriteContext context)
        {
            return Processing.Stop;
        }
        public bool IsMatch(RewriteContext context)
        {
            if (context.ContainsKeyInQueryString(CLEAR_SESSION_PARAM))
            {
                log.Warn("Found 'clearsession' param in the url, signing out the current user");

                // Removing the key from the rewrite context and from the redirect URL keeps the
                // next request from triggering the sign-out again.
                context.RemoveInQueryString(CLEAR_SESSION_PARAM);

                // Logout entire site cookie
                FormsAuthentication.SignOut();
                // If the session is not nulled out then cookies won't go away and the current user will still remain logged in 
                if (HttpContext.Current != null && HttpContext.Current.Session != null)
                    HttpContext.Current.Session.Abandon();
                // Clear all cookies for this site
                HttpContext.Current.Request.Cookies.Clear();

                String redirectString = RenriZa.Helper.RemoveQueryStringByKey(HttpContext.Current.Request.Url.AbsoluteUri, CLEAR_SESSION_PARAM);

                // With endResponse set to true the current response ends here, so the rewrite for
                // this request goes no further.
                HttpContext.Current.Response.Redirect(redirectString, true);
                return true;
            }
            return false;
        }
    }
}
