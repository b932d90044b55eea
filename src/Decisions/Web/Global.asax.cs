/*
 * Acts as the ASP.NET application class: it registers routes, authenticates each request and
 * checks portal locks for each session. The constructor and Application_Start set up routing, the
 * virtual path provider, the assemblies in bin and the known types. Each request then goes through
 * Application_BeginRequest, which prepares the service client factory and may turn query-string
 * values (Guest, SessionID, SecuredUserKey, or guest access to an assignment or folder) into a
 * forms-authentication cookie whose name is a tab-separated string.
 * Application_AuthenticateRequest parses that name back into a user context and a
 * DecisionsPrincipal. Later, session-aware handlers get a portal-lock check, and every response is
 * marked not cacheable.
 */
using Decisions.IPhoneWebApp;
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Web.Routing;
using System.Web.Security;
using RenriZa;
using RenriZa.Code;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Utilities;
using System.Security.Principal;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using DecisionsFramework.ServiceLayer.Services.Portal;
using DecisionsFramework.ServiceLayer.Services.Debug;
using RenriZa.CMSRouting;
using RenriZa.Vanity;
using DecisionsFramework.Net;
using DecisionsFramework.ServiceLayer.Services.Assignments;
using log = DecisionsFramework.Log;
using System.ServiceModel;
using DecisionsFramework.ServiceLayer.Services.PortalLock;

namespace Decisions.Web
{
    public class Global : System.Web.HttpApplication
    {

        /// <summary>
        /// ASP.NET may create several HttpApplication instances, and each one runs this
        /// constructor, but RouteTable.Routes is shared. The Any checks add each named route only
        /// once, because adding a second route under an existing name would throw.
        /// </summary>
        public  Global()
        {

            if ((RouteTable.Routes.Any(r => r != null && r is CMSRoute) == false))
                RouteTable.Routes.Add("cmsroute", new CMSRoute());

            // We have to route with the incomingrequest.
            if ((RouteTable.Routes.Any(r => r != null && r is FlowVanityUrlRoute) == false))
                RouteTable.Routes.Add("flowvanityurlroute", new FlowVanityUrlRoute());

            // The handlers are attached per instance, so each pooled instance handles the events
            // for the requests it serves.
            PreSendRequestHeaders += new EventHandler(OnPreSendRequestHeaders);
            PreRequestHandlerExecute += new EventHandler(Global_PreRequestHandlerExecute);


        }


        void Global_PreRequestHandlerExecute(object sender, EventArgs e)
        {
            // Only handlers that use session state get this check, since Session is needed for the
            // lock lookup by SessionID.
            if (Context.Handler is System.Web.SessionState.IRequiresSessionState || Context.Handler is System.Web.SessionState.IReadOnlySessionState)
            {
                //Have to load portal settings
                RenriZa.ServerConfiguration.ServerConfigurationClient.GetServerConfiguration();

                //Need to set up client factory as this file is executed before Session_AcquireRequestState
                ServiceClientsAspNetHelper.Setup();

                //Be sure the Portal is not locked to this session
                PortalLockUtilsServiceClient portalLockService = new PortalLockUtilsServiceClient();
                var ctx = UserContextHolder.GetCurrentUserContext();
                // Without a current user context no lock check is made and the request goes on.
                if (ctx != null)
                {
                    bool isLocked = false;
                    // If the lock service fails, isLocked stays false and the request is not
                    // redirected.
                    try
                    {
                        isLocked = portalLockService.IsPortalLocked(ctx, this.Session.SessionID);
                    }
                    catch { }
                    if (isLocked)
                    {
                        // The session is abandoned and the session cookie is sent empty, so the
                        // browser drops its old session id before Logout.aspx runs in place of the
                        // requested handler.
                        Session.Abandon();
                        Response.Cookies.Add(new HttpCookie("ASP.NET_SessionId", ""));
                        Server.Transfer("Logout.aspx");
                    }
                }
            }
        }

        protected void Application_Start(object sender, EventArgs e)
        {
            // The provider is registered before routes or pages resolve any virtual path, so later
            // lookups can go through it.
            HostingEnvironment.RegisterVirtualPathProvider(new RenriZa.AssemblyResourceProvider());

            RegisterRoutes(System.Web.Routing.RouteTable.Routes);

            // Loads each top-level *.dll in bin by its file name without extension, e.g.
            // bin/Foo.Bar.dll is loaded as assembly "Foo.Bar". A file whose name does not match a
            // loadable assembly makes Load throw and stops startup.
            foreach (FileInfo item in new DirectoryInfo(HttpContext.Current.Server.MapPath("~/bin")).EnumerateFiles("*.dll", SearchOption.TopDirectoryOnly))
            {
                AppDomain.CurrentDomain.Load(Path.GetFileNameWithoutExtension(item.Name));
            }


            string knownTypesPath = HttpContext.Current.Server.MapPath("~/Instances/Decisions.CONTROLINSTANCE/KnownTypes");
            // The known-types store is initialised from a fixed folder under the application root,
            // after all bin assemblies are loaded.
            DynamicKnownTypes.GetInstance().Initialize(knownTypesPath);
        }

        /// <summary>
        /// Runs for every response, including static files, just before headers are sent.
        /// </summary>
        private void OnPreSendRequestHeaders(object sender, EventArgs e)
        {
            ////Do NOT allow IE to cache ANY page in the app.
            Response.Cache.SetCacheability(HttpCacheability.NoCache);
        }

        private void RegisterRoutes(RouteCollection routes)
        {
            // {*symbol} is a catch-all, so "RunService/a/b" gives symbol "a/b"; the
            // LoginUserAndGetSessionId and HandleToken.aspx routes match only those exact paths.
            routes.Add(new Route("RunService/{*symbol}", new RouteRunService()));
            routes.Add(new Route("PostDataToFlow/{*symbol}", new RoutePostDataToFlow()));
            routes.Add(new Route("LoginUserAndGetSessionId", new RouteLoginUserAndGetSessionId()));

            routes.Add(new Route("HandleToken.aspx", new OAuthTokenResponseRouter()));
        }

        /// <summary>
        /// check if static content so we don't dial the service layer when not needed.
        /// </summary>
        /// <returns></returns>
        private bool RunSetupClientFactory()
        {
            // Extensions are compared after ToLower, so ".PNG" is also treated as static content.
            string[] validExtensions = { ".png", ".jpg", ".css", ".js", ".gif", ".bmp" };

            string currentURL = Request.Url.AbsoluteUri;
            bool runSetupFactory = true;
            if (currentURL.LastIndexOf(".") > 0)
            {
                string ext = currentURL.Substring(currentURL.LastIndexOf('.'), currentURL.Length - currentURL.LastIndexOf('.'));
                if (!string.IsNullOrEmpty(ext) && validExtensions.Contains(ext.ToLower()))
                {
                    runSetupFactory = false;
                }
            }

            return runSetupFactory;
        }

        protected void Application_BeginRequest(Object sender, EventArgs e)
        {
            ///Give the preference to an instance...
            if (RunSetupClientFactory()) 
                ServiceClientsAspNetHelper.Setup();

            try
            {
                // The P3P compact-policy header is added before any authentication branch, so it
                // goes out whichever branch returns.
                System.Web.HttpContext.Current.Response.AddHeader("p3p", "CP=\"IDC DSP COR ADM DEVi TAIi PSA PSD IVAi IVDi CONi HIS OUR IND CNT\"");
                string guest = HttpContext.Current.Request.QueryString["Guest"];
                // Guest=true (any case) checks a GuestUserContext with the account service and
                // then issues a non-persistent "GUEST\t" cookie, which
                // Application_AuthenticateRequest maps back to a guest user.
                if (!string.IsNullOrWhiteSpace(guest) && string.Equals(guest, "true", StringComparison.OrdinalIgnoreCase))
                {
                    AccountServiceClient accountService = new AccountServiceClient();
                    accountService.CheckUserContext(new GuestUserContext());
                    FormsAuthentication.SetAuthCookie(string.Format("GUEST\t"), false);
                    return;
                }

                string sessionID = HttpContext.Current.Request.QueryString["SessionID"];
                SessionUserContext user;

                // A SessionID is only used when the request is not yet authenticated. The cookie
                // name "SUC\t{session}\t{instance}" is the format the SUC case of
                // Application_AuthenticateRequest expects. If the check fails, control falls
                // through to the SecuredUserKey branch.
                if (Request.IsAuthenticated == false && !String.IsNullOrEmpty(sessionID))
                {
                    try
                    {
                        user = new SessionUserContext()
                        {
                            SessionValue = sessionID,
                        };
                        AccountServiceClient accountService = new AccountServiceClient();
                        accountService.CheckUserContext(user);
                        FormsAuthentication.SetAuthCookie(string.Format("SUC\t{0}\t{1}", sessionID, ServiceClientFactory.InstanceName), false);
                        return;
                    }
                    catch
                    {
                    }
                }

                string securedUserKey = HttpContext.Current.Request.QueryString["SecuredUserKey"];
                // A secured key is exchanged through LoginUser for a session context, and the
                // cookie carries that new SessionValue and the current instance name, not the key
                // itself.
                if (!string.IsNullOrEmpty(securedUserKey))
                {
                    try
                    {
                        SecuredUserContext securedUserContext = new SecuredUserContext() { SecuredKey = securedUserKey };

                        AccountServiceClient accountService = new AccountServiceClient();
                        accountService.CheckUserContext(securedUserContext);

                        user = accountService.LoginUser(securedUserContext);
                        FormsAuthentication.SetAuthCookie(string.Format("SUC\t{0}\t{1}", user.SessionValue, ServiceClientsAspNetHelper.GetCurrentInstanceName()), false);
                        return;
                    }
                    catch { /* Ignore Exception */ }
                }

                // Guest fallbacks run only for unauthenticated requests when the server
                // configuration enables the guest account; failures in either fallback are caught
                // and leave the request anonymous.
                if ((Request.IsAuthenticated == false))
                {
                    if ((RenriZa.ServerConfiguration.ServerConfigurationClient.GetServerConfiguration().EnableGuestAccount))
                    {

                        // On assignmentrun.aspx with an assignment id, a guest cookie is issued
                        // only if the guest account is effectively assigned to that assignment.
                        if ((Request.Url.AbsoluteUri.IndexOf("assignmentrun.aspx", StringComparison.OrdinalIgnoreCase) > -1))
                        {
                            if (((Request.QueryString["assignmentid"]) != null))
                            {
                                try
                                {
                                    GuestUserContext userContext = new GuestUserContext();
                                    AssignmentServiceClient assignmentSvc = new AssignmentServiceClient();
                                    string assignmentId = Request["assignmentID"];
                                    bool result = assignmentSvc.IsAccountEffectivelyAssignedTo(userContext, "GUEST ACCOUNT", assignmentId);
                                    if (result)
                                    {
                                        FormsAuthentication.SetAuthCookie(string.Format("GUEST\t"), false);
                                        return;
                                    }
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                        }

                        try
                        {
                            if (!string.IsNullOrWhiteSpace(Request["folderid"]))
                            {
                                GuestUserContext userContext = new GuestUserContext();
                                string folderId = Request["folderid"];
                                DecisionsFramework.ServiceLayer.Services.Folder.FolderServiceClient folderService = new DecisionsFramework.ServiceLayer.Services.Folder.FolderServiceClient();
                                var permission = folderService.GetAccountEffectivePermission(userContext, folderId, "GUEST ACCOUNT");
                                // Tests the CanParticipate bit with a mask, so a permission value
                                // that combines other flags with CanParticipate still passes.
                                if (((permission & DecisionsFramework.ServiceLayer.Services.Folder.FolderPermission.CanParticipate) == DecisionsFramework.ServiceLayer.Services.Folder.FolderPermission.CanParticipate))
                                {
                                    FormsAuthentication.SetAuthCookie(string.Format("GUEST\t"), false);
                                    return;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
            }
            catch {
            }
        }

        /// <summary>
        /// Rebuilds the principal on each authenticated request from the forms-authentication name
        /// written by Application_BeginRequest or elsewhere.
        /// </summary>
        protected void Application_AuthenticateRequest(object sender, EventArgs e)
        {
            if (Request.IsAuthenticated)
            {
                string username = Context.User.Identity.Name;

                if (!string.IsNullOrEmpty(username))
                {
                    // data is stored as: type\tuserid\tpassword\t[localinstance]
                    string[] parts = username.Split('\t');

                    AbstractUserContext user = null;
                    string userName = null;
                    string localInstance = null;
                    if (parts.Length > 0)
                    {
                        // The first tab-separated field selects the context type. An unrecognised
                        // prefix leaves user and userName null, yet an identity is still built
                        // from them below.
                        switch (parts[0])
                        {
                            case "UPC":
                                // A SessionID in the query string wins over a password or guest
                                // cookie: clearing Context.User makes this request anonymous.
                                if (!String.IsNullOrEmpty(System.Web.HttpContext.Current.Request.QueryString["SessionID"]))
                                {
                                    // hacking around the authenticated stuffz
                                    Context.User = null;
                                    return;
                                }
                                // UPC names carry at least type, user id and password; a fourth
                                // non-empty field names the local instance.
                                user = new PasswordCredentialsUserContext() { UserID = parts[1], Password = parts[2] };
                                userName = parts[1];
                                if (parts.Length > 3 && !string.IsNullOrEmpty(parts[3]))
                                    localInstance = parts[3];

                                break;
                            case "SUC":
                                string sessionID = System.Web.HttpContext.Current.Request.QueryString["SessionID"];
                                // A SUC cookie is kept only when the query string has no SessionID
                                // or the same one, e.g. cookie "SUC\tabc" with ?SessionID=xyz
                                // drops the principal.
                                if (!String.IsNullOrEmpty(sessionID) && parts[1] != sessionID)
                                {
                                    // If this session is not the same as the request, invalidate authentication
                                    Context.User = null;
                                    return;
                                }
                                user = new SessionUserContext() { SessionValue = parts[1], };
                                userName = parts[1];
                                // For SUC the instance name is the third field, since there is no
                                // password field.
                                if (parts.Length > 2 && !string.IsNullOrEmpty(parts[2]))
                                    localInstance = parts[2];

                                break;
                            case "GUEST":
                                if (!String.IsNullOrEmpty(System.Web.HttpContext.Current.Request.QueryString["SessionID"]))
                                {
                                    // hacking around the authenticated stuffz
                                    Context.User = null;
                                    return;
                                }
                                user = new GuestUserContext();
                                userName = "GUEST";

                                break;
                        }

                        // must be constructed after the initial authentication
                        if ((user is SessionUserContext))
                        {
                            // The session value is also sent back as a DecisionsSessionID cookie
                            // so the browser holds it beside the forms cookie.
                            Response.Cookies.Add(new HttpCookie("DecisionsSessionID", ((SessionUserContext)user).SessionValue));
                        }

                        DecisionsIdentity identity = null;
                        // If user is authenticated with a Windows identity, should take the domain part of it as the name of the user for better audit logs.
                        if (Context.User != null && Context.User is WindowsPrincipal)
                        {
                            // For a Windows principal the Windows identity name is used instead of
                            // the name parsed from the cookie, while the parsed user context is
                            // kept.
                            identity = new DecisionsIdentity(localInstance, Context.User.Identity.Name, user);
                        }
                        else
                        {
                            identity = new DecisionsIdentity(localInstance, userName, user);
                        }
                        Context.User = new DecisionsPrincipal(identity);

                        // The client factory is set up again with the instance taken from the
                        // cookie, skipping URLs with static-file extensions as in
                        // Application_BeginRequest.
                        if (RunSetupClientFactory()) ServiceClientsAspNetHelper.Setup(localInstance);
                    }
                    else
                    {
                        Context.User = null;
                    }
                }
            }
        }

        protected void Session_Start(Object sender, EventArgs e)
        {

        }

        protected void Application_Error(Object sender, EventArgs e)
        {
            // Any unhandled error hands the request to Error.aspx under the application path, e.g.
            // "/Decisions/Error.aspx" when ApplicationPath is "/Decisions".
            Server.Transfer(Request.ApplicationPath + "/Error.aspx");
        }
    }
}
