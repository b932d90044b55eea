/*
 * Wires the web application's request pipeline. At start it registers the assembly-resource path
 * provider, the API routes, logging levels from appSettings and the known-types folder. On each
 * request it authenticates the caller in two steps. CheckQueryParamsAndAuthenticateUser turns
 * query-string or form credentials of an unauthenticated request into a tab-separated key and
 * stores it in the forms cookie. SetUserContextFromAuthenticationKey parses that key, or the
 * stored identity name on later requests, back into a user context and principal. Before a
 * session-aware handler runs, a locked portal signs the session out; errors transfer to
 * Error.aspx.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Web.Routing;
using System.Web.Security;
using System.Web.SessionState;
using System.Security.Principal;
using RenriZa.Code;
using DecisionsFramework;
using DecisionsFramework.Net;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Utilities;
using System.Security;
using DecisionsFramework.Utilities.Logging;
using RenriZa.CMSRouting;
using RenriZa.Vanity;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using DecisionsFramework.ServiceLayer.Services.Assignments;
using DecisionsFramework.ServiceLayer.Services.Folder;
using RenriZa.Helpers;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.Tasks;
using DecisionsFramework.ServiceLayer.Services.Content;
using RenriZa.ServerConfiguration;
using DecisionsFramework.ServiceLayer.Services.PortalLock;

namespace RenriZa
{
    public class Global : System.Web.HttpApplication
    {

        /// <summary>
        /// Static, so shared by all requests in the process; only Application_BeginRequest sets or
        /// clears these two fields, and only for local requests.
        /// </summary>
        internal static bool IsInUnitTesting = false;
        internal static string TestContextId = null;

        /// <summary>
        /// Runs for each HttpApplication instance ASP.NET creates, so the Any checks keep the
        /// shared static route table from getting the CMS and vanity routes twice. Because this
        /// runs before Application_Start, these two routes sit ahead of those from RegisterRoutes
        /// and are asked first.
        /// </summary>
        public Global()
        {
            if ((RouteTable.Routes.Any(r => r != null && r is CMSRoute) == false))
                RouteTable.Routes.Add("cmsroute", new CMSRoute());
            if(!RouteTable.Routes.Any(r => r != null && r is FlowVanityUrlRoute))
            {
                RouteTable.Routes.Add("flowvanityurlroute", new FlowVanityUrlRoute());
            }

            this.PreSendRequestHeaders += this.OnPreSendRequestHeaders;
            this.PreRequestHandlerExecute += Global_PreRequestHandlerExecute;
        }

        /// <summary>
        /// Sets no-cache on each response before its headers are sent.
        /// </summary>
        private void OnPreSendRequestHeaders(object sender, EventArgs e)
        {
            this.Response.Cache.SetCacheability(HttpCacheability.NoCache);
        }

        /// <summary>
        /// Runs only for handlers that use session state, since the lock check needs
        /// Session.SessionID. Exceptions from the lock query are swallowed, so a failed check
        /// counts as not locked. When the portal is locked, the session is abandoned and the
        /// session cookie blanked. The user then goes to Logout.aspx: by redirect carrying the
        /// URL-encoded ReturnUrl when one was given, otherwise by server transfer.
        /// </summary>
        void Global_PreRequestHandlerExecute(object sender, EventArgs e)
        {
            if (Context.Handler is IRequiresSessionState || Context.Handler is IReadOnlySessionState)
            {
                ServerConfigurationClient.GetServerConfiguration();
                ServiceClientsAspNetHelper.Setup();
                PortalLockUtilsServiceClient client = new PortalLockUtilsServiceClient();
                AbstractUserContext userContext = UserContextHolder.GetCurrentUserContext();

                if(userContext != null)
                {
                    bool locked = false;
                    try
                    {
                        locked = client.IsPortalLocked(userContext, this.Session.SessionID);
                    }
                    catch { }

                    if (locked)
                    {
                        this.Session.Abandon();
                        // Overwrites the client's ASP.NET session cookie with an empty value so
                        // the abandoned session id is not sent back.
                        this.Response.Cookies.Add(new HttpCookie("ASP.NET_SessionId", ""));
                        string url = Request["ReturnUrl"];
                        if (!string.IsNullOrEmpty(url))
                        {
                            new Log(this.GetType()).Debug("you are locked, we are signing it out");
                            string urlEncoded = Server.UrlEncode(url);
                            this.Response.Redirect("Logout.aspx?ReturnUrl=" + urlEncoded);
                        }
                        else
                        {
                            new Log(this.GetType()).Debug("you are locked, we are signing it out");
                            this.Server.Transfer("Logout.aspx");
                        }
                    }
                }
            }
        }

        protected void Application_Start(object sender, EventArgs e)
        {
            HostingEnvironment.RegisterVirtualPathProvider(new AssemblyResourceProvider());
            RegisterRoutes(RouteTable.Routes);

            SetupLogging();

            ServerConfiguration.ServerConfiguration serverConfiguration = ServerConfigurationClient.GetServerConfiguration(false, false);
            string knownTypesFolder = string.Empty;
            // The folder is ~/Instances/<DefaultInstanceName>/KnownTypes, e.g. a default instance
            // "Main" maps to ...\Instances\Main\KnownTypes; without a readable configuration,
            // "Primary" is used.
            if (serverConfiguration != null)
            {
                knownTypesFolder = HttpContext.Current.Server.MapPath(string.Format("~/Instances/{0}/KnownTypes", serverConfiguration.DefaultInstanceName));
            }
            else
            {
                knownTypesFolder = HttpContext.Current.Server.MapPath(string.Format("~/Instances/{0}/KnownTypes", "Primary"));
            }
            DynamicKnownTypes.GetInstance().Initialize(knownTypesFolder);
            CacheEventListener.RegisterEventListeners();
        }

        /// <summary>
        /// A missing or unparsable setting leaves its bool false, since TryParse sets the out value
        /// to false on failure. The level starts at None, and each true flag ORs in only its own
        /// severity. So LogDebug=true and LogError=true alone give Debug|Error, with Info and
        /// Warning left off.
        /// </summary>
        private static void SetupLogging()
        {
            string logDebugStr = System.Web.Configuration.WebConfigurationManager.AppSettings["LogDebug"];
            string logInfoStr = System.Web.Configuration.WebConfigurationManager.AppSettings["LogInfo"];
            string logWarnStr = System.Web.Configuration.WebConfigurationManager.AppSettings["LogWarn"];
            string logErrorStr = System.Web.Configuration.WebConfigurationManager.AppSettings["LogError"];
            string logFatalStr = System.Web.Configuration.WebConfigurationManager.AppSettings["LogFatal"];
            string logPushStr = System.Web.Configuration.WebConfigurationManager.AppSettings["PushAlltoWindowsEventViewer"];
            string pushErrorsStr = System.Web.Configuration.WebConfigurationManager.AppSettings["PushErrorsToWindowsEventViewer"];

            bool debugBool, infoBool, warnBool, errorBool, fatalBool, pushAllBool, pushErrorsBool;
            Boolean.TryParse(logDebugStr, out debugBool);
            Boolean.TryParse(logInfoStr, out infoBool);
            Boolean.TryParse(logWarnStr, out warnBool);
            Boolean.TryParse(logErrorStr, out errorBool);
            Boolean.TryParse(logFatalStr, out fatalBool);
            Boolean.TryParse(logPushStr, out pushAllBool);
            Boolean.TryParse(pushErrorsStr, out pushErrorsBool);

            Log.LoggingLevel = LogSeverity.None;
            if (debugBool)
            {
                Log.LoggingLevel |= LogSeverity.Debug;
            }
            if (infoBool)
            {
                Log.LoggingLevel |= LogSeverity.Info;
            }
            if (warnBool)
            {
                Log.LoggingLevel |= LogSeverity.Warning;
            }
            if (errorBool)
            {
                Log.LoggingLevel |= LogSeverity.Error;
            }
            if (fatalBool)
            {
                Log.LoggingLevel |= LogSeverity.Fatal;
            }

            // The two event-log switches are set independently of the severity flags above.
            WindowsLogWriter.LogAll = pushAllBool;
            WindowsLogWriter.LogErrors = pushErrorsBool;

            new Log("Web Application").LogInitialize("Started " + Decisions.Version.VERSION);
        }

        void RegisterRoutes(RouteCollection routes)
        {
            // The catch-all {*symbol} takes the rest of the path, slashes included; e.g.
            // "RunService/Flows/Billing/Charge" gives symbol "Flows/Billing/Charge".
            routes.Add(new Route("RunService/{*symbol}", new RouteRunService()));
            routes.Add(new Route("PostDataToFlow/{*symbol}", new RoutePostDataToFlow()));
            // The bare path is registered as well, so the handler is reached when no symbol
            // follows.
            routes.Add(new Route("PostDataToFlow", new RoutePostDataToFlow()));
            routes.Add(new Route("LoginUserAndGetSessionId", new RouteLoginUserAndGetSessionId()));            
            routes.Add(new Route("PostCustomFormDataToFlow/{*symbol}", new PostCustomFormDataToFlow()));
            routes.Add(new Route("DescribeService/{*symbol}", new RouteDescribeService()));
            routes.Add(new Route("HandleToken.aspx", new OAuthTokenResponseRouter()));
        }

        protected void Session_Start(object sender, EventArgs e)
        {
        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {
            // Only a local request can change the shared test flags. UnitTesting=1 stores its
            // TestContextId, UnitTesting=0 clears both, and any other value leaves them as they
            // were.
            if (Request.IsLocal && Request["UnitTesting"] != null && Request["UnitTesting"] == "1")
            {
                IsInUnitTesting = true;
                TestContextId = Request["TestContextId"];
            }
            if (Request.IsLocal && Request["UnitTesting"] != null && Request["UnitTesting"] == "0")
            {
                IsInUnitTesting = false;
                TestContextId = null;
            }

            /* exclude content-types like images and css */
            if (!Helper.IsContentRequest())
                ServiceClientsAspNetHelper.Setup();
        }

        /// <summary>
        /// Returns null for an already authenticated request, and an empty string for an
        /// unauthenticated one with action=api. Otherwise it returns the key from the last check
        /// below that succeeded, or null. The checks run in order: Guest, NamedSession or
        /// SessionID, SecuredUserKey, AuthID, UserId with Password, then guest access to an
        /// assignment or folder. Each success overwrites the key and sets the forms cookie, so a
        /// later success wins. An exception escaping to the outer catch returns whatever key was
        /// collected so far.
        /// </summary>
        string CheckQueryParamsAndAuthenticateUser()
        {
            string resultUserKey = null;

            try
            {
                HttpContext.Current.Response.AddHeader("p3p", "CP=\"IDC DSP COR ADM DEVi TAIi PSA PSD IVAi IVDi CONi HIS OUR IND CNT\"");

                if (!Request.IsAuthenticated)
                {
                    string action = System.Web.HttpContext.Current.Request["action"];
                    // The caller then sets no user context, because the request is not
                    // authenticated either.
                    if (!string.IsNullOrEmpty(action) && action.Equals("api", StringComparison.OrdinalIgnoreCase))
                        return string.Empty;
                    string instanceName = ServiceClientsAspNetHelper.GetCurrentInstanceName();

                    if (!string.IsNullOrEmpty(instanceName))
                    {
                        //setup first before doing anything
                        if (!Helper.IsContentRequest())
                            ServiceClientsAspNetHelper.Setup(instanceName);
                    }

                    // Only the presence of a Guest key counts, not its value, so "?Guest=1" and
                    // "?Guest=no" both sign in a guest.
                    bool isGuest = HttpContext.Current.Request.QueryString.AllKeys.Contains("Guest");
                    if (isGuest)
                    {
                        String guestSessionValue = AccountUtilities.GetSessionValueForUserContext(new GuestUserContext(), true);

                        // Keys are tab-separated with a type tag first, here "SUC", the session
                        // value and the instance name; SetUserContextFromAuthenticationKey splits
                        // them back on tabs.
                        resultUserKey = string.Format("SUC\t{0}\t{1}", guestSessionValue, ServiceClientsAspNetHelper.GetCurrentInstanceName());

                        FormsAuthentication.SetAuthCookie(resultUserKey, false);
                    }


                    // Check for NamedSession
                    string sessionIdString = string.Empty;
                    // NamedSession takes precedence over SessionID when both are given.
                    string namedSession = HttpContext.Current.Request.QueryString["NamedSession"];
                    if (!string.IsNullOrEmpty(namedSession))
                    {
                        sessionIdString = namedSession;
                    }
                    else
                    {
                        sessionIdString = HttpContext.Current.Request.QueryString["SessionID"];
                    }
                    if (!string.IsNullOrEmpty(sessionIdString))
                    {
                        // A rejected session value is ignored and leaves any key found earlier.
                        try
                        {
                            SessionUserContext userContext = new SessionUserContext() { SessionValue = sessionIdString };
                            resultUserKey = CheckAndGetAuthenticationKey(userContext);
                        }
                        catch
                        { }
                    }

                    // Check SecuredUserKey
                    string securedUserKey = HttpContext.Current.Request.QueryString["SecuredUserKey"];
                    if (!string.IsNullOrEmpty(securedUserKey))
                    {
                        try
                        {
                            SecuredUserContext userContext = new SecuredUserContext() { SecuredKey = securedUserKey };
                            resultUserKey = CheckAndGetAuthenticationKey(userContext);
                        }
                        catch
                        { }
                    }

                    // Check UserID + Password
                    String userID = HttpContext.Current.Request.QueryString["UserId"];
                    String password = HttpContext.Current.Request.Form["Password"];

                    // Check AuthID
                    String authID = HttpContext.Current.Request.QueryString["AuthID"];
                    // This check has no try of its own, so a failure here reaches the outer catch
                    // and skips every later check.
                    if (!String.IsNullOrEmpty(authID))
                    {
                        AbstractUserContext userContext = Helper.GetUserContextFromAuthId(authID);
                        resultUserKey = CheckAndGetAuthenticationKey(userContext);
                    }

                    // The user id comes from the query string, but the password only from the
                    // posted form.
                    if (!String.IsNullOrEmpty(userID)
                        && !String.IsNullOrEmpty(password))
                    {
                        try
                        {
                            // Everything's passed validation, start login process
                            PasswordCredentialsUserContext userContext =
                                new PasswordCredentialsUserContext()
                                {
                                    UserID = userID,
                                    Password = password
                                };
                            resultUserKey = CheckAndGetAuthenticationKey(userContext);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    /* Log in a guest when allowed, and the request came with an assignmentid or folderid */
                    if (ServerConfigurationClient.GetServerConfiguration(false, false) != null &&
                        ServerConfigurationClient.GetServerConfiguration(false, false).EnableGuestAccount)
                    {
                        // Reached only when a server configuration exists and enables the guest
                        // account; a guest key is issued only if the assignment is effectively
                        // assigned to "GUEST ACCOUNT".
                        if (Request.QueryString["assignmentid"] != null) {
                            try
                            {
                                GuestUserContext guestUserContext = new GuestUserContext();
                                AssignmentServiceClient client = new AssignmentServiceClient();
                                // Request lookups ignore case, so this reads the same assignmentid
                                // key tested above, though Request also searches form, cookies and
                                // server variables.
                                String assignmentId = Request["assignmentID"];
                                bool hasPermission = client.IsAccountEffectivelyAssignedTo(guestUserContext, "GUEST ACCOUNT", assignmentId);
                                if (hasPermission) {

                                    String guestSessionValue = AccountUtilities.GetSessionValueForUserContext(new GuestUserContext(), true);

                                    resultUserKey = string.Format("SUC\t{0}\t{1}", guestSessionValue, ServiceClientFactory.InstanceName);

                                    FormsAuthentication.SetAuthCookie(resultUserKey, false);
                                }

                            }
                            catch (Exception)
                            {
                            }
                        }


                        try
                        {
                            if (!string.IsNullOrWhiteSpace(Request["folderid"]))
                            {
                                GuestUserContext guestUserContext = new GuestUserContext();
                                string filePath = Request["folderid"];
                                FolderServiceClient client = new FolderServiceClient();
                                FolderPermission permission = client.GetAccountEffectivePermission(guestUserContext, filePath, "GUEST ACCOUNT");
                                // Access needs every bit of FolderExplorerView in the guest's
                                // effective permission; other bits may be set as well.
                                if ((permission & FolderPermission.FolderExplorerView) == FolderPermission.FolderExplorerView) {

                                    String guestSessionValue = AccountUtilities.GetSessionValueForUserContext(new GuestUserContext(), true);

                                    resultUserKey = string.Format("SUC\t{0}\t{1}", guestSessionValue, ServiceClientFactory.InstanceName);

                                    FormsAuthentication.SetAuthCookie(resultUserKey, false);
                                }

                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                }
            }
            catch { }

            return resultUserKey;
        }


        /// <summary>
        /// Validates the context with the account service, logs it in with the caller's IP, and
        /// turns the returned session into an "SUC" key. The key is stored in a non-persistent
        /// forms cookie. Failures from either service call propagate to the caller.
        /// </summary>
        private static string CheckAndGetAuthenticationKey(AbstractUserContext userContext)
        {
            string resultUserKey;
            AccountServiceClient accountService = new AccountServiceClient();
            accountService.CheckUserContext(userContext);
            SessionUserContext sessionUserContext = accountService.LoginUserWithIP(userContext,
                HttpContext.Current.Request != null ? HttpContext.Current.Request.UserHostAddress : null);
            resultUserKey = string.Format("SUC\t{0}\t{1}", sessionUserContext.SessionValue, ServiceClientsAspNetHelper.GetCurrentInstanceName());
            FormsAuthentication.SetAuthCookie(resultUserKey, false);
            return resultUserKey;
        }

        /// <summary>
        /// A key from this request's parameters takes precedence; otherwise an authenticated
        /// request's identity name is parsed instead. For forms logins, that name is the key
        /// SetAuthCookie stored.
        /// </summary>
        protected void Application_AuthenticateRequest(object sender, EventArgs e)
        {
            string userContextKey = CheckQueryParamsAndAuthenticateUser();
            if (!string.IsNullOrEmpty(userContextKey))
            {
                SetUserContextFromAuthenticationKey(userContextKey);
            }
            else if (Request.IsAuthenticated)
            {
                string identityName = Context.User.Identity.Name;
                if (!string.IsNullOrEmpty(identityName))
                {
                    SetUserContextFromAuthenticationKey(identityName);
                }
            }

        }

        /// <summary>
        /// Builds the user context from the key's leading tag, e.g. "SUC\tabc\tPrimary" gives a
        /// SessionUserContext with session value "abc", username "abc" and instance "Primary". An
        /// unknown tag leaves the context null but still builds a principal around it.
        /// </summary>
        void SetUserContextFromAuthenticationKey(string userContextKey)
        {
            string[] splitKey = userContextKey.Split('\t');
            AbstractUserContext userContext = null;

            string username = null;
            string instanceName = null;
            bool successful = true;

            if (splitKey.Length > 0)
            {
                switch (splitKey[0])
                {
                    // Fields: 1 real session value, 2 username, 3 impersonated username, 4
                    // DisplayType name, 5 client event session id, 6 optional instance name. Fewer
                    // than six fields throws IndexOutOfRangeException, and an unknown display type
                    // name makes Enum.Parse throw.
                    case "IUC":
                        userContext = new ImpersonateUserContext()
                        {
                            Type = UserIdentifierType.Username,
                            Identifier = splitKey[3],
                            RealUserContext = new SessionUserContext() { SessionValue = splitKey[1] },
                            ClientEventSessionId = splitKey[5],
                            DisplayType = (DecisionsFramework.ServiceLayer.Services.Folder.DisplayType)Enum.Parse(typeof(DecisionsFramework.ServiceLayer.Services.Folder.DisplayType), splitKey[4]),
                        };
                        username = splitKey[2];
                        if (splitKey.Length > 6 && !string.IsNullOrEmpty(splitKey[6])) //Check for instance name
                            instanceName = splitKey[6];
                        break;
                    // UserID + Password
                    case "UPC":
                        // Fields: 1 user id, also used as the username; 2 password; 3 optional
                        // instance name.
                        userContext = new PasswordCredentialsUserContext() { UserID = splitKey[1], Password = splitKey[2] };
                        username = splitKey[1];
                        if (splitKey.Length > 3 && !string.IsNullOrEmpty(splitKey[3])) //Check for instance name
                            instanceName = splitKey[3];
                        break;
                    // Session
                    case "SUC":
                        userContext = new SessionUserContext() { SessionValue = splitKey[1] };
                        username = splitKey[1];
                        if (splitKey.Length > 2 && !string.IsNullOrEmpty(splitKey[2])) //Check for instance name
                            instanceName = splitKey[2];
                        // A fourth field of "nolock" builds the identity with its success flag
                        // false.
                        if (splitKey.Length > 3 && splitKey[3] == "nolock")
                            successful = false;
                        break;
                    // A guest key carries no instance name, so the instance check below is
                    // skipped.
                    case "GUEST":
                        userContext = new GuestUserContext();
                        username = "GUEST";
                        break;
                }

                // The session value is echoed to the client in a DecisionsSessionID cookie on each
                // request that reaches this point.
                if (userContext is SessionUserContext)
                {
                    Response.Cookies.Add(new HttpCookie("DecisionsSessionID", ((SessionUserContext)userContext).SessionValue));
                }
                

                // A named instance must be the configured default or, on a multi-instance server,
                // one of the listed instances, compared in lower case. E.g. "PRIMARY" passes when
                // the default is "Primary". An unknown name signs out and redirects to the login
                // page; with no readable configuration, the name is accepted unchecked.
                if (!string.IsNullOrEmpty(instanceName))
                {
                    List<string> instanceNames = new List<string>();
                    ServerConfiguration.ServerConfiguration config = ServerConfigurationClient.GetServerConfiguration(false,false);
                    if (config != null)
                    {
                        instanceNames.Add(config.DefaultInstanceName.ToLower());
                        if (config.IsMultiInstances)
                        {
                            instanceNames.AddRange(config.InstanceNames.Select(s => s.ToLower()));
                        }
                        if (!instanceNames.Contains(instanceName?.ToLower()))
                        {
                            FormsAuthentication.SignOut();
                            FormsAuthentication.RedirectToLoginPage();
                            return;
                        }
                    }
                }

                DecisionsIdentity identity = null;
                // A Windows-authenticated user keeps the Windows identity name and is marked
                // successful; otherwise the username and success flag parsed from the key are
                // used.
                if (Context.User != null && Context.User is WindowsPrincipal)
                {
                    identity = new DecisionsIdentity(instanceName, Context.User.Identity.Name, userContext, true);
                }
                else
                {
                    identity = new DecisionsIdentity(instanceName, username, userContext, successful);
                }
                this.Context.User = new DecisionsPrincipal(identity);

                /* exclude content-types like images and css */
                if (!Helper.IsContentRequest())
                    ServiceClientsAspNetHelper.Setup(instanceName);
            }
            else
            {
                Context.User = null;
            }
        }

        /// <summary>
        /// Raises any status below 500 to 500, 404s included, and asks IIS not to replace the body
        /// with its own error page. TrimEnd keeps a root application path "/" from giving
        /// "//Error.aspx".
        /// </summary>
        protected void Application_Error(Object sender, EventArgs e)
        {
            if (Response.StatusCode < 500) {
                Response.StatusCode = 500;
            } 

            Response.TrySkipIisCustomErrors = true;

            Server.Transfer(Request.ApplicationPath.TrimEnd('/') + "/Error.aspx");

        }

        protected void Session_End(object sender, EventArgs e)
        {
        }

        protected void Application_End(object sender, EventArgs e)
        {
            CacheEventListener.UnRegisterSession();
        }

        /// <summary>
        /// Strips headers that name the server software and framework versions.
        /// </summary>
        protected void Application_PreSendRequestHeaders()
        {
            Response.Headers.Remove("Server");
            Response.Headers.Remove("X-AspNet-Version");
            Response.Headers.Remove("X-AspNetMvc-Version");
            Response.Headers.Remove("X-Powered-By");
        }
    }
}
