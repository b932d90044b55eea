/*
 * Signs a user in through forms authentication by building a tab-separated user context key from a
 * "SUC" prefix, a session or credential value, an instance name and an optional "nolock" flag,
 * then redirecting to a portal, a return URL or the instance root. When an instance is hosted
 * elsewhere, CheckIfInstanceOnDifferentServer picks the target server, and LoginToInstanceServer
 * or RedirectToInstanceServer sign out locally and redirect there, recording the instance in a
 * cookie. Between login and instance selection, an encrypted user name and a one-shot password are
 * held in the ASP.NET session. The class also decides whether the portal selection page or the
 * mobile portal applies to the current request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Web;
using System.Web.Security;
using Decisions.OAuth;
using RenriZa.Code;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using DecisionsFramework.ServiceLayer.Services.Groups;
using DecisionsFramework.ServiceLayer.Services.ServerManagement;
using DecisionsFramework.ServiceLayer.Services.Portal;
using DecisionsFramework.ServiceLayer.Utilities;
using System.Text.RegularExpressions;
using System.Web.Caching;
using RenriZa.ServerConfiguration;
using DecisionsFramework.ServiceLayer;
using System.Text;

namespace RenriZa
{
    /// <summary>
    /// Helper for user login + instance selecting process
    /// </summary>
    public class LoginHelper
    {
        /// <summary>
        /// Name of the plain cookie written by StoreUserIdToCookie to remember which user logged
        /// in.
        /// </summary>
        internal const string USERNAME_COOKIE_NAME = "DecisionsUsername";
        /// <summary>
        /// Serves both as the cookie name for the selected instance and as the query-string key for
        /// the instance in LoginToInstanceServer.
        /// </summary>
        internal const string INSTANCE_NAME = "InstanceName";
        /// <summary>
        /// EncryptPassword and DecryptPassword both turn this text into key bytes, so values stored
        /// in the session can only be read back with the same constant.
        /// </summary>
        private const string DES_KEY = "<DES-KEY-PLACEHOLDER>";
        static Log log = new Log("LoginHelper");

        #region Login
		/// <summary>
		/// Exchanges the user name and password for a session value through AccountUtilities and
		/// signs in with that value as the session part of the key.
		/// </summary>
		public static void LoginUsingPasswordCredentials(string username, string password, string instance, bool loginRemember) {
            log.Debug("Authentication using password cred's context");

            // The key is built as "SUC", session, instance, each followed by a tab; for example,
            // session "abc" and instance "Main" give "SUC\tabc\tMain\t".
            string userContextKey = "SUC" + '\t';
            userContextKey += AccountUtilities.GetSessionValueForUserContext(new PasswordCredentialsUserContext { UserID = username, Password = password }) + '\t';

            // A null or empty instance falls back to the server configuration's default instance
            // name, so the key always carries some instance.
            if (!string.IsNullOrEmpty(instance))
                userContextKey += instance + '\t';
            else
                userContextKey += ServerConfigurationClient.GetServerConfiguration().DefaultInstanceName + '\t';
            
            // Issues the auth cookie with the key as the user name and sends the browser to the
            // ReturnUrl or the default page.
            FormsAuthentication.RedirectFromLoginPage(userContextKey, loginRemember);
        }

		/// <summary>
		/// Signs in with an existing session id. It first records the instance and optionally the
		/// user id in cookies, then chooses the destination: the portal selection flow, a stored
		/// SSO return URL, the query-string ReturnUrl, or the instance root.
		/// </summary>
		public static void LoginUsingSession(string sessionId, string instance, bool loginRemember, 
            string userIdToStoreInCookie = null, bool nolock = false, bool showSelectPortalPage = false) {
            log.Debug("Authentication using session context");

            string userContextKey = "SUC" + '\t';
            userContextKey += sessionId + '\t';
            if (!string.IsNullOrEmpty(instance))
                userContextKey += instance + '\t';
            else
                userContextKey += ServerConfigurationClient.GetServerConfiguration().DefaultInstanceName + '\t';
            // The flag is appended after the last tab, giving for example
            // "SUC\tabc\tMain\tnolock".
            if (nolock)
                userContextKey += "nolock";

            // Will the next request be the same user?
            if (!string.IsNullOrEmpty(userIdToStoreInCookie))
                StoreUserIdToCookie(userIdToStoreInCookie);

            // Writes the instance exactly as passed, so an empty instance is stored as an empty
            // value; the default name is substituted only afterwards, for the redirect URL.
            AddInstanceNameToCookie(instance);
            if (showSelectPortalPage)
            {
                // The auth cookie has to be set before any of the redirects below, because they
                // end the response.
                FormsAuthentication.SetAuthCookie(userContextKey, loginRemember);
                var baseUri = Helper.GetBaseUri();
                if (String.IsNullOrEmpty(instance))
                    instance = ServerConfigurationClient.GetServerConfiguration().DefaultInstanceName;
                //Redirect to the provided PortalOption
                if (HttpContext.Current.Request.Cookies["PortalChoice"] != null)
                {
                    // A cookie value of "DesignerPortal" leads to base/instance/studio/, and any
                    // other value leads to base/instance/h/.
                    var portalOption = HttpContext.Current.Request.Cookies["PortalChoice"].Value.ToString();
                    if (portalOption.Equals("DesignerPortal"))
                    {
                        HttpContext.Current.Response.Redirect($"{baseUri}/{instance}/studio/");
                    }
                    else
                    {
                        HttpContext.Current.Response.Redirect($"{baseUri}/{instance}/h/");
                    }
                }
                else
                {
                    //Redirect to the Select Portal Page to actually make the choice
                    HttpContext.Current.Response.Redirect("SelectPortal.aspx", false);
                    // The redirect above passes false and so does not end the request;
                    // CompleteRequest skips the remaining pipeline so the page does not keep
                    // processing.
                    HttpContext.Current.ApplicationInstance.CompleteRequest();
                }
            }
            else
            {
                //Allow SSO once user has successfully logged in. 
                if (HttpContext.Current?.Session?["SSO_ReturnURL"] != null)
                {
                    // The SSO return URL is cleared from the session before redirecting, so it is
                    // used for one login only.
                    string redirectUrl = HttpContext.Current.Session["SSO_ReturnURL"] as string;
                    HttpContext.Current.Session["SSO_ReturnURL"] = null;
                    FormsAuthentication.SetAuthCookie(userContextKey, loginRemember);

                    HttpContext.Current.Response.Redirect(redirectUrl);
                }
                else
                {
                    //Check Return url (i.e. Session Expired Backdoor Contingency)
                    string returnUrl = HttpContext.Current.Request.QueryString["ReturnUrl"];

                    //Return url is not found...do logic for login portal selection
                    if (String.IsNullOrWhiteSpace(returnUrl))
                    {
                        // With no ReturnUrl, the user goes to the instance root; studio stays
                        // false here.
                        DoLoginAndRedirect(instance, loginRemember, userContextKey, false);
                    }
                    else
                    {
                        // With a ReturnUrl, forms authentication redirects back to it after
                        // setting the cookie.
                        FormsAuthentication.RedirectFromLoginPage(userContextKey, loginRemember);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the auth cookie and redirects to base/instance/, or base/instance/studio/ when
        /// studio is true; the true argument to Redirect ends the response, so nothing after this
        /// call runs.
        /// </summary>
        private static void DoLoginAndRedirect(string instance, bool loginRemember, string userContextKey, bool studio=false)
        {
            var baseUri = Helper.GetBaseUri();
            
            if (string.IsNullOrEmpty(instance))
                instance = ServerConfigurationClient.GetServerConfiguration().DefaultInstanceName;

            FormsAuthentication.SetAuthCookie(userContextKey, loginRemember);
            
            HttpContext.Current.Response.Redirect(baseUri + "/" + instance + "/"+ (studio? "studio/" : ""), true);
        }

        /// <summary>
        /// Save instance name in cookie
        /// </summary>
        public static void AddInstanceNameToCookie(string instanceName)
        {
            // Updates the response cookie if it is already present and adds it otherwise, so
            // repeated calls within one request set a single value.
            if (HttpContext.Current.Response.Cookies[INSTANCE_NAME] == null)
            {
                HttpCookie nameCookie = new HttpCookie(INSTANCE_NAME, instanceName);
                HttpContext.Current.Response.Cookies.Add(nameCookie);
            }
            else
            {
                HttpContext.Current.Response.Cookies[INSTANCE_NAME].Value = instanceName;
            }
        }

        /// <summary>
        /// Sign In the guest
        /// </summary>
        public static void LoginGuest( bool loginRemember, string instance )
        {
            // Same key layout as the other logins, with a session value created for a guest user
            // context.
            log.Debug("Authentication as a guest");

            string sessionID = AccountUtilities.GetSessionValueForUserContext(new GuestUserContext(), true);
            string userContextKey = "SUC" + '\t';
            userContextKey += sessionID + '\t';
            if (!string.IsNullOrEmpty(instance))
                userContextKey += instance + '\t';
            else
                userContextKey += ServerConfigurationClient.GetServerConfiguration().DefaultInstanceName + '\t';
            FormsAuthentication.RedirectFromLoginPage(userContextKey, loginRemember);
        }

        #endregion

        /// <summary>
        /// Check if selected instance is not local instance which should be used && check that selected instance is hosted by some server
        /// </summary>
        /// <param name="instanceName">Instance to check</param>
        /// <param name="differentServer">A server to redirect to</param>
        /// <returns></returns>
        public static bool CheckIfInstanceOnDifferentServer(string instanceName, out Server differentServer)
        {
            // Cleared first so every false return leaves the out parameter null.
            differentServer = null;
            string currentServerName = ServerConfigurationClient.GetServerConfiguration().ServerName;
            string requestedUrl = HttpContext.Current.Request.Url.AbsoluteUri;
			Server[] servers = ServerConfigurationClient.GetServersHostingInstanceByName(instanceName);
			// An instance that no server hosts is reported as an exception rather than false.
			if (servers == null || servers.Length == 0)
				throw new Exception("Instance is not running");
            //choose a server other than this
            if (servers.Any(server => String.Equals(server.ServerName, currentServerName, StringComparison.OrdinalIgnoreCase)))
                return false;
            //check that current URL do not match any of chosen servers groupUrl, check case-insensitively
			if (servers.Any(server => requestedUrl.StartsWith(server.GroupUrl, StringComparison.OrdinalIgnoreCase)))
                return false;

            // Reached only when neither this server's name nor the request URL's GroupUrl prefix
            // matches. For example, with hosts A and B, current server C, and a URL matching
            // neither GroupUrl, A is returned.
            differentServer = servers[0];
            return true;
        }

        /// <summary>
        /// Login to instance on other server 
        /// </summary>
        /// <param name="username">User login</param>
        /// <param name="instancename">Target instance name</param>
        /// <param name="server">Target server</param>
        public static void LoginToInstanceServer( string username, string instancename, Server server )
        {
            try
            {
                // The service clients must be set up for the default instance before
                // ServerConfigurationClient is called below.
                ServiceClientsAspNetHelper.Setup(ServerConfigurationClient.GetServerConfiguration().DefaultInstanceName);

                // The secured key is URL-encoded, but the instance name is inserted as is, giving
                // "?InstanceName=<name>&SecuredUserKey=<encoded key>".
                string securedUserKey = ServerConfigurationClient.CreateSecuredUserContextKey(username, instancename);
                string queryPart = string.Format("?{0}={1}&{2}={3}", 
                    INSTANCE_NAME, instancename,
                    "SecuredUserKey", HttpUtility.UrlEncode(securedUserKey));
                string remoteUrl = ServerConfigurationClient.MakePortalUrlOnServer(server.ServerName, instancename, queryPart);
				// Clears the local forms-auth cookie so this server no longer holds a sign-in for
				// the user once they move to the remote server.
				FormsAuthentication.SignOut();
                log.Debug("Redirecting to instance server '{0}' with URL: {1}", server, remoteUrl);
                AddInstanceNameToCookie(instancename);
				// Redirect with one argument ends the response by throwing ThreadAbortException,
				// which the empty catch absorbs; any other exception is logged and rethrown.
				HttpContext.Current.Response.Redirect(remoteUrl); // Redirect explicitly
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                log.Error(ex, "Login to instance server failed");
                throw;
            }
        }

        /// <summary>
        /// Behaves like LoginToInstanceServer but passes no secured user key; relativeUrl, which
        /// may be null, is handed to MakePortalUrlOnServer as the URL part.
        /// </summary>
        public static void RedirectToInstanceServer(Server server, string instanceName, string relativeUrl = null)
        {
            try
            {
                ServiceClientsAspNetHelper.Setup(ServerConfigurationClient.GetServerConfiguration().DefaultInstanceName);
                string remoteUrl = ServerConfigurationClient.MakePortalUrlOnServer(server.ServerName, instanceName, relativeUrl);
                FormsAuthentication.SignOut();
                log.Debug("Redirecting to instance server '{0}' with URL: {1}", server, remoteUrl);
                AddInstanceNameToCookie(instanceName);
                HttpContext.Current.Response.Redirect(remoteUrl); // Redirect explicitly
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                log.Error(ex, "Login to instance server failed");
                throw;
            }
        }

        #region Store/get UN & pass
        internal static void StoreUserIdToCookie(string userId)
        {
            // No expiry is set, so this is a browser-session cookie.
            HttpContext.Current.Response.Cookies.Add(new HttpCookie(USERNAME_COOKIE_NAME, userId));
        }

        /// <summary>
        /// Is password stored?
        /// </summary>
        /// <returns></returns>
        internal static bool IsPasswordStoredInSession()
        {
            // Checks the same session key that StorePasswordForInstanceSelection writes and
            // GetPasswordOnInstanceSelection reads.
            return HttpContext.Current.Session["SecuredPasswordToSelectInstance"] != null;
        }

        /// <summary>
        /// Get Stored password
        /// </summary>
        /// <returns></returns>
        internal static string GetPasswordOnInstanceSelection()
        {
            // Both a missing entry and an empty value throw, unlike the user name getter, which
            // returns null.
            if (HttpContext.Current.Session["SecuredPasswordToSelectInstance"] == null)
                throw new Exception("Password is not stored in session");
            string encrypted = HttpContext.Current.Session["SecuredPasswordToSelectInstance"].ToString() ;
            if( string.IsNullOrEmpty( encrypted ) )
                throw new Exception("Password is not defined");
            // clear
            ClearPasswordOnInstanceSelection();
            return DecryptPassword( encrypted );
        }

        /// <summary>
        /// Store password 
        /// </summary>
        /// <param name="password"></param>
        internal static void StorePasswordForInstanceSelection( string password )
        {
            // Stored as Base64 of the encrypted bytes, which is the form
            // GetPasswordOnInstanceSelection expects.
            HttpContext.Current.Session["SecuredPasswordToSelectInstance"] = EncryptPassword( password );
        }

        /// <summary>
        /// Get Stored UserName
        /// </summary>
        internal static string GetUserOnInstanceSelection()
        {
            // A missing or empty entry gives null, and the entry is not cleared, so the user name
            // can be read repeatedly.
            if (HttpContext.Current.Session["SecuredUserToSelectInstance"] == null)
                return null;
            string encrypted = HttpContext.Current.Session["SecuredUserToSelectInstance"].ToString() ;
            if( string.IsNullOrEmpty( encrypted ) )
                return null;
            // The user name is decrypted with the same routine and key as the password.
            return DecryptPassword( encrypted );
        }

        /// <summary>
        /// Store UserName
        /// </summary>
        internal static void StoreUserForInstanceSelection( string adUserName )
        {
            HttpContext.Current.Session["SecuredUserToSelectInstance"] = EncryptPassword( adUserName );
        }

        /// <summary>
        /// Clear password in session
        /// </summary>
        internal static void ClearPasswordOnInstanceSelection()
        {
            HttpContext.Current.Session.Remove("SecuredPasswordToSelectInstance");
        }

        /// <summary>
        /// Encrypt password using DES and base 64 encode result
        /// </summary>
        /// <param name="password"></param>
        /// <returns>Base64 String</returns>
        private static string EncryptPassword( string password )
        {
            EncryptionHelper helper = new EncryptionHelper();
            byte[] key = helper.Encoding.GetBytes( DES_KEY );
            // The key bytes come from the helper's own encoding, which must match the encoding
            // DecryptPassword uses for the same constant.
            byte[] encrypted = helper.EncryptString( key, password, SymetricalCryptographyTypes.DES );
            return Convert.ToBase64String( encrypted );
        }

        /// <summary>
        /// Decrypt password using DES
        /// </summary>
        /// <param name="encryptedPass"></param>
        /// <returns>Password String</returns>
        private static string DecryptPassword( string encryptedPass )
        {
            EncryptionHelper helper = new EncryptionHelper();
            byte[] key = helper.Encoding.GetBytes( DES_KEY );
            // Throws FormatException if the session value is not valid Base64.
            byte[] encrypted = Convert.FromBase64String( encryptedPass );
            return helper.DecryptString( key, encrypted, SymetricalCryptographyTypes.DES );
        }
        #endregion Store/get UN & pass

        /// <summary>
        /// When fullSignIn is true, the account service checks the context as a login; otherwise it
        /// checks without logging in. Both pass the client IP address, or null when there is no
        /// request.
        /// </summary>
        internal static void CheckUserContext(AbstractUserContext userContext, string instanceName, bool fullSignIn)
        {
            // Setup has to run before the client is created so that the client targets the given
            // instance.
            ServiceClientsAspNetHelper.Setup(instanceName);
            AccountServiceClient client = new AccountServiceClient();
            if (fullSignIn)
            {
                client.CheckUserContextWithIpAddress(userContext, userContext,
                HttpContext.Current.Request != null ? HttpContext.Current.Request.UserHostAddress : null);
            }
            else
            {
                client.CheckUserContextWithIpAddressWithoutLogin(
                HttpContext.Current.Request != null ? HttpContext.Current.Request.UserHostAddress : null, userContext);
            }
        }

        /// <summary>
        /// Returns true only for a non-mobile request, with ShowStudioLoginOptionOnLoginPage
        /// enabled, for a member of the designers or administrators group, when the ReturnUrl has
        /// no query string and is empty or does not match a studio endpoint.
        /// </summary>
        public static bool CheckIfSelectPortalPageNeedsToBeShown(AbstractUserContext userContext)
        {
            //Return false if mobile
            if (IsMobileRequest())
            {
                return false;
            }
            else
            {
                ServerConfiguration.ServerConfiguration scConfig = ServerConfigurationClient.GetServerConfiguration(true, true);

                //set the return value to false
                bool result = false;
                //check permissions 1st

                GroupServiceClient groupsClient = new GroupServiceClient();
                var groups = groupsClient.GetMyGroups(userContext);
                // Group ids are compared with exact, case-sensitive string equality.
                bool hasBuildPermission = groups.Any(g => (g.GroupId == "DESIGNERS GROUP" || g.GroupId == "ADMINISTRATORS GROUP"));


                //then URL matching
                string returnUrl = HttpContext.Current.Request.QueryString["ReturnUrl"];
                //the endpoint is a valid build portal endpoint
                string studioEndpoints = "/(STUDIOH|STUDIOS|STUDIO|HUI|SL|H|NoSL|T|M)|(STUDIOH|STUDIOS|STUDIO|HUI|SL|H|NoSL|T|M)/";
                if (returnUrl != null && returnUrl.Contains("?"))
                {
                    // Any ReturnUrl that carries a query string suppresses the selection page,
                    // whatever the permissions.
                    result = false;
                }
                else
                {
                    // The pattern is unanchored and case-insensitive, so "/inst/studio/" matches
                    // and the page is skipped; a null or empty ReturnUrl never reaches the match.
                    Regex studioRegex = new Regex(studioEndpoints, RegexOptions.IgnoreCase);                   
                    //No Return URL, but selectportal page be shown
                    if ((scConfig.ShowStudioLoginOptionOnLoginPage && (string.IsNullOrEmpty(returnUrl) || !studioRegex.IsMatch(returnUrl))) & hasBuildPermission)
                    {
                        result = true;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Resets and sets up the service clients for the given instance; failures are reported to onError.
        /// </summary>
        /// <param name="instanceName"></param>
        /// <returns></returns>
        public static bool CheckInstance( string instanceName, Action<Exception> onError )
        {
            // An empty name throws instead of being passed to onError.
            if( String.IsNullOrEmpty( instanceName ) )
                throw new ArgumentNullException( "instanceName" );
            bool success = true;
            try
            {
                // Reset runs before Setup so that clients configured for a previous instance are
                // dropped first.
                ServiceClientsAspNetHelper.Reset();
                ServiceClientsAspNetHelper.Setup( instanceName );
            }
            catch (Exception ex)
            {
                success = false;
                // onError is optional, and the method returns false either way.
                if (onError != null)
                    onError(ex);
			}

            return success;
        }



        public static bool IsMobileRequest()
        {
            // True when a user agent is present, the device is mobile or the agent contains
            // "Mobile", and it is not an iPad; otherwise only an iPad with the mobile-on-tablet
            // setting counts. For example, an iPad agent containing "Mobile" depends on that
            // setting.
            return (HttpContext.Current.Request.UserAgent != null &&
                ((HttpContext.Current.Request.Browser.IsMobileDevice ||
                HttpContext.Current.Request.UserAgent.IndexOf("Mobile", StringComparison.OrdinalIgnoreCase) >= 0) &&
                !IsTablet())) ||
                IsUseMobilePortalonTablet();
        }


        /// <summary>
        /// Function to detect whether the current request is from iPad.
        /// </summary>
        /// <returns>true if the current request is from iPad.</returns>
        public static bool IsTablet()
        {
            // Only agents containing "iPad", in any case, count as tablets.
            return HttpContext.Current.Request.UserAgent != null &&
                HttpContext.Current.Request.UserAgent.IndexOf("iPad", StringComparison.OrdinalIgnoreCase) >= 0;
        }


        /// <summary>
        /// Function to detect whether we need to use MobilePortal or not on a Tablet, based on the portal setting value for Tablets.
        /// </summary>
        /// <returns>true if the current request is from iPad and the mobile portal is enabled for tablets.</returns>
        public static bool IsUseMobilePortalonTablet()
        {
            if (!IsTablet())
                return false;

            PortalSettingsServiceClient client = new PortalSettingsServiceClient();
            // The settings are fetched from the service with a local machine context on each call;
            // nothing here caches them.
            PortalSettings settings = client.GetPortalSettings(new LocalMachineUserContext());

            return settings.UseMobilePortalonTablet;
        }
    }
}
