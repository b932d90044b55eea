using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.Security;
using Decisions.OAuth;
using DecisionsFramework.ServiceLayer.Utilities;
using RenriZa.ServerConfiguration;
using DecisionsFramework.ServiceLayer.Services.ServerManagement.External.HostedInstanceManagement;
using DecisionsFramework.ServiceLayer;
using RenriZa.Code;
using DecisionsFramework.ServiceLayer.Services.Accounts;

namespace RenriZa
{
	public partial class Logout : System.Web.UI.Page
	{
		/// <summary>
		/// When an SSO handler takes the request, only cookies are cleared. Session logout, forms
		/// sign-out and redirect are skipped.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
            // 1st - check to see whether the SSO Provider needs to log this request
			if (SSOHandlerHolder.Handler != null && SSOHandlerHolder.Handler.HandleLogoutRequest(Request))
			{
				// Now, this log out request has been handled by the SSO Provider
				ClearCurrentCookies();
			} else {
        		string sessionId = null;
                // Try to use cookie for session id
                HttpCookie sessionCookie = Request.Cookies["DecisionsSessionID"];
				// The DecisionsSessionID cookie wins over the SessionID query value.
				if (sessionCookie != null) {
					sessionId = sessionCookie.Value;
				} else {
					// If cookie is missing, try to use request
					sessionId = Request.QueryString["SessionID"];
				}
				if (!String.IsNullOrEmpty(sessionId)) {
					// Log out user (destroy specified session) to clear resources properly

					// All instances are managed from the same location
					AccountServiceClient client = new AccountServiceClient();
					client.Logout( new SessionUserContext { SessionValue = sessionId } );
				}

				// Clear multi-instance-specific caches
				if (ServerConfigurationClient.GetServerConfiguration() != null && ServerConfigurationClient.GetServerConfiguration().IsMultiInstances)
					ServiceClientsAspNetHelper.Reset();

                // Cookies are expired first. FormsAuthentication.SignOut then adds its own expired
                // auth cookie.
                ClearCurrentCookies();

				// Log out using Forms Authentication also
				FormsAuthentication.SignOut();

				if (Session != null)
					Session.Abandon();

				var returnUrl = Request["ReturnUrl"];
				if (!String.IsNullOrEmpty(returnUrl)) { 
					StringBuilder stb = new StringBuilder();
					// The other query keys are copied onto ReturnUrl without re-encoding.
					// ReturnUrl and userid are left out.
					foreach (string key in Request.QueryString.AllKeys)
					{
						if (key != null && 
							!key.Equals("ReturnUrl", StringComparison.OrdinalIgnoreCase) &&
							!key.Equals("userid", StringComparison.OrdinalIgnoreCase))
							stb.AppendFormat("&{0}={1}", key, Request.QueryString[key]);
					}
					// userid stays a separate Login.aspx parameter, outside the encoded ReturnUrl.
					var userid = Request["userid"];
					var addUserID = string.Empty;
					if (!string.IsNullOrEmpty(userid)) { 
						addUserID = "&userid=" + userid;
					}
					var checkReturnUrl = Request["ReturnUrl"];
					// For example, ?ReturnUrl=/Sales/&x=1 gives the inner URL "/Sales/?&x=1".
					if (stb.Length > 0)
					{
						if (!checkReturnUrl.Contains("?")) checkReturnUrl += "?";
					}
					var target = string.Format("{0}&ReturnUrl={1}", "~/Login.aspx?AutoSignIn=false", Server.UrlEncode(checkReturnUrl + stb.ToString()));
                    
					if (!string.IsNullOrEmpty(addUserID))
						target += addUserID;

					Response.Redirect(target, true);
				}
				else
					Response.Redirect("~/Login.aspx?AutoSignIn=false", true);
			}
		}

        public void ClearCurrentCookies()
        {
            
            System.Web.HttpRequest request = HttpContext.Current.Request;
            if (request == null) return;
            
            string[] keys = request.Cookies.AllKeys;
            foreach (string key in keys)
            {
                // An empty value dated yesterday makes the browser drop each cookie.
                Response.Cookies.Add(new HttpCookie(key, "") { Expires = DateTime.Now.AddDays(-1) });
            }
            Response.Cookies.Add(new HttpCookie("ImpersonationKey", null));
        }

	}
}
