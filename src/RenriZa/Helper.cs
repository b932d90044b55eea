/*
 * Shared static helpers for the web host: base URI and instance name resolution, per-instance
 * cached designer settings, and URL rewrite rules. The rules turn a path segment or the user agent
 * into a ForceMode plus query-string flags. It also looks up configuration storage and folder
 * records and builds user contexts from request credentials. Service clients are created lazily
 * and kept in static fields for reuse across requests. The rule methods change the RewriteContext
 * they receive, adding query-string keys while choosing a mode, so callers read both the returned
 * mode and the rewritten query.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Serialization;
using RenriZa.Code;
using RenriZa.ServerConfiguration;
using DecisionsFramework;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Design;
using DecisionsFramework.Exception;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.DataUsageLoggingService;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.Groups;
using DecisionsFramework.ServiceLayer.Services.Portal;
using DecisionsFramework.ServiceLayer.Services.ServiceManagement;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities.Data;
using DecisionsFramework.Utilities.Encryption;
using RenriZa.RewriteURL;

namespace RenriZa
{
    public class Helper
    {
        public const string UI_SILVERLIGHT = "SLUI";
        public const string UI_HTML = "HUI";
        /// <summary>
        /// These are names of query-string keys the rewrite rules add; IN_SESSION_PARAMETER matches
        /// the cookie name Director sets.
        /// </summary>
        public const string FORCE_SL_PARAMETER = "ForceSL";
        public const string FORCE_MOBILE_PARAMETER = "ForceMobile";
        public const string FORCE_TABLET_PARAMETER = "ForceTablet";
        public const string FORCE_NO_SL_PARAMETER = "ForceNoSL";
        public const string FORCE_HTML_PARAMETER = "ForceHTML";
        public const string FORCE_FORMAT = "ForceFormat";
        public const string INSTALL_SILVERLIGHT = "InstallSilverlight";
        public const string IN_SESSION_PARAMETER = "InSession";
        public const string CONTEXT_DISPLAY_TYPE = "ContextDisplayType";
        public const string STUDIO_LOGIN = "ForceStudio";

        #region Services Clients

        private static PortalSettingsServiceClient portalSettingsServiceClient;
        /// <summary>
        /// Keyed by instance name. Entries are filled on the first read by GetDesignerSettings and
        /// replaced afterwards only by UpdateDesignerSettings.
        /// </summary>
        private static SyncDictionary<string, DesignerSettings> DesignerSettingsCache = new SyncDictionary<string, DesignerSettings>();

        private static ConfigurationStorageServiceClient configurationStorageServiceClient;
        private static FolderServiceClient folderServiceClient;

        #region Portal

        /// <summary>
        /// Resolution order: an instance-specific "&lt;instance&gt;_ForceBaseURI" app setting, then
        /// the global "ForceBaseURI" setting, then the current request's scheme, host, port and
        /// first path segment. A site at application path "/", or a call with no HttpContext,
        /// yields an empty string.
        /// </summary>
        public static string GetBaseUri()
        {
            string currentInstanceName = ServiceClientsAspNetHelper.GetCurrentInstanceName();
            if(!String.IsNullOrEmpty(currentInstanceName))
            {
                if (!String.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings[currentInstanceName + "_ForceBaseURI"]))
                    return System.Configuration.ConfigurationManager.AppSettings[currentInstanceName + "_ForceBaseURI"]; 
            }

            if (!String.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["ForceBaseURI"]))
                return System.Configuration.ConfigurationManager.AppSettings["ForceBaseURI"];
            if(HttpContext.Current != null)
            {
                if(HttpContext.Current.Request.ApplicationPath != null)
                {
                    if(HttpContext.Current.Request.ApplicationPath != "/")
                    {
                        return GetBaseUri(HttpContext.Current.Request.Url);
                    }
                }
            }
            return String.Empty;
        }

        public static string GetBaseUri(Uri uri)
        {
            UriBuilder uriBuilder = new UriBuilder(uri.Scheme, uri.Host, uri.Port);

            string appPath = String.Empty;
            var locationSplit = uri.AbsolutePath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (locationSplit != null && locationSplit.Length > 0)
            {
                appPath = "/" + locationSplit[0];
            }

            uriBuilder.Path = appPath;
            return uriBuilder.ToString();
        }
        /// <summary>
        /// Get the designer settings for the current instance and cache them in memory.
        /// </summary>
        /// <returns></returns>
        public static DesignerSettings GetDesignerSettings()
        {
            string currentInstanceName = ServiceClientsAspNetHelper.GetCurrentInstanceName();

            if (!DesignerSettingsCache.ContainsKey(currentInstanceName))
            {
                // On the first read for an instance, the server configuration is loaded and
                // service clients are set up before the settings are fetched as the local machine
                // user. Later reads return the cached object without calling the service.
                ServerConfigurationClient.GetServerConfiguration();

                ServiceClientsAspNetHelper.Setup();
                DesignerSettingsCache[currentInstanceName] = GetPortalSettingsServiceClient().GetDesignerSettings(new LocalMachineUserContext());
            }
            return DesignerSettingsCache[currentInstanceName];
        }

        public static void UpdateDesignerSettings(DesignerSettings settings, string currentInstanceName = null)
        {
            if (string.IsNullOrEmpty(currentInstanceName)) currentInstanceName = ServiceClientsAspNetHelper.GetCurrentInstanceName();
            // Refetches from the portal settings service without the first-read setup; an empty
            // instance name falls back to the current one.
            DesignerSettingsCache[currentInstanceName] = GetPortalSettingsServiceClient().GetDesignerSettings(new LocalMachineUserContext());
        }

        public static PortalSettingsServiceClient GetPortalSettingsServiceClient()
        {
            // The client is created once and then shared by every caller in this class.
            if (portalSettingsServiceClient == null)
            {
                portalSettingsServiceClient = new PortalSettingsServiceClient();
            }
            return portalSettingsServiceClient;
        }
        #region CheckRequestUserAgent

        public static bool IsMobileRequest()
        {
            HttpRequest request = HttpContext.Current.Request;
            // A request counts as mobile if the browser capabilities say so or the user agent
            // contains "Mobile" in any casing; a request with no user agent is never mobile.
            // Callers also test IsTabletRequest, so a user agent matching both is handled as a
            // tablet.
            bool mobile = (request.UserAgent != null && (request.Browser.IsMobileDevice || request.UserAgent.IndexOf("Mobile", StringComparison.OrdinalIgnoreCase) >= 0));
            return mobile;
        }

        public static bool IsTabletRequest()
        {
            HttpRequest request = HttpContext.Current.Request;
            // Only "iPad" in the user agent, in any casing, marks a request as a tablet.
            bool tablet = (request.UserAgent != null && (request.UserAgent.IndexOf("iPad", StringComparison.OrdinalIgnoreCase) >= 0));
            return tablet;
        }
        #endregion
        #endregion

        #region Rule Handling

        /// <summary>
        /// Matches the trailing mode segment of context.Location, for example ".../studioh" or
        /// ".../M/", and maps it to a ForceMode. Only "studio" touches the context: it adds
        /// ForceStudio=true and picks StudioS or StudioH from the designer settings' studio
        /// technology. No match returns None.
        /// </summary>
        public static ForceMode GetForceMode(RewriteContext context)
        {
            string urlMatchMode = context.ResolveLocation(@"(?i)/{0}/?$", "(STUDIOH|STUDIOS|STUDIO|HUI|SL|H|NoSL|T|M)");
            ForceMode fm = ForceMode.None;
            Regex url = new Regex(urlMatchMode, RegexOptions.IgnoreCase);

            if (url.IsMatch(context.Location))
            {
                Match match = url.Match(context.Location);
                string force = match.Groups[1].Value;
                // The match keeps the URL's casing, so lower-casing is needed here; for example,
                // "NoSL" reaches the switch as "nosl".
                switch (force.ToLower())
                {
                    case "studio":
                        context.AddToQueryString(STUDIO_LOGIN, "true");
                        var designerSettings = GetDesignerSettings();
                        if (designerSettings.StudioTechnology == StudioTechnologyType.Silverlight)
                            fm = ForceMode.StudioS;
                        else
                            fm = ForceMode.StudioH;
                        break;
                    case "studioh":
                        fm = ForceMode.StudioH;
                        break;
                    case "studios":
                        fm = ForceMode.StudioS;
                        break;
                    case "sl":
                        fm = ForceMode.SL;
                        break;
                    case "hui":
                    case "h":
                    case "nosl":
                        fm = ForceMode.Html;
                        break;
                    case "m":
                        fm = ForceMode.Mobile;
                        break;
                    case "t":
                        fm = ForceMode.Tablet;
                        break;
                    default:
                        break;
                }
            }
            return fm;
        }

        /// <summary>
        /// Unlike GetForceMode, this reads the mode from the first segment after the application
        /// root ("~/mode/...") and adds display-type and studio-access flags to the query string.
        /// When no mode segment is present, only user-agent detection runs and the result stays
        /// None.
        /// </summary>
        public static ForceMode DetectForceMode(RewriteContext context)
        {
            ForceMode fm = ForceMode.None;

            //if the request is for the an application that url is not redirected, remove the / at the end of the application
            string processUriPattern = context.ResolveLocation(@"^~/{0}$", "(STUDIOH|STUDIOS|STUDIO|HUI|SL|H|NoSL|T|M)");
            Regex processUri = new Regex(processUriPattern, RegexOptions.IgnoreCase);
            if (processUri.IsMatch(context.Location))
            {
                // A bare "~/studio" gets a trailing slash so that it matches the pattern below,
                // which needs a "/" after the mode; this also changes context.Location itself.
                context.Location = context.Location + "/";
            }

            string urlMatchMode = context.ResolveLocation(@"^~/{0}/(.*)?$", "(STUDIOH|STUDIOS|STUDIO|HUI|SL|H|NoSL|T|M)");
            Regex url = new Regex(urlMatchMode, RegexOptions.IgnoreCase);
            if (url.IsMatch(context.Location))
            {
                Match match = url.Match(context.Location);
                string force = match.Groups[1].Value;
                switch (force.ToLower())
                {
                    case "studio":
                        // A Silverlight studio maps to SL; otherwise the mode follows the device.
                        // Here ForceStudio reflects the current user's group membership, while
                        // "studios" sets it to true for everyone.
                        var designerSettings = GetDesignerSettings();
                        if (designerSettings.StudioTechnology == StudioTechnologyType.Silverlight)
                        {
                            fm = ForceMode.SL;
                        }
                        else
                        {
                            fm = CheckPortalTypeAndLoadForceParam(context);
                        }
                        context.AddToQueryString(STUDIO_LOGIN, DoesUserHaveStudioAccess().ToString().ToLower());
                        break;
                    case "studios":
                        fm = ForceMode.SL;
                        context.AddToQueryString(STUDIO_LOGIN, "true");
                        break;
                    case "studioh":
                        fm = CheckPortalTypeAndLoadForceParam(context);
                        context.AddToQueryString(STUDIO_LOGIN, DoesUserHaveStudioAccess().ToString().ToLower());
                        break;
                    case "sl":
                        fm = ForceMode.SL;
                        break;
                    case "hui":
                    case "h":
                    case "nosl":
                        fm = CheckPortalTypeAndLoadForceParam(context);
                        // Adds ForceStudio=false only when nothing has added it yet;
                        // CheckPortalTypeAndLoadForceParam may already have set it on the tablet
                        // or mobile path.
                        if(!context.ContainsKeyInQueryString(STUDIO_LOGIN))
                            context.AddToQueryString(STUDIO_LOGIN, "false");
                        break;
                    case "m":
                        fm = SetForceModeForMobile(context);
                        break;
                    case "t":
                        fm = SetForceModeForTablet(context);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // With no mode segment, the device flags are added but fm stays None. A tablet
                // user agent gets only the tablet flags, because the mobile branch excludes
                // tablets.
                if (IsMobileRequest() && !IsTabletRequest())
                {
                    context.AddToQueryString(FORCE_MOBILE_PARAMETER, "true");    
                    context.AddToQueryString(CONTEXT_DISPLAY_TYPE, ((int)DisplayType.Mobile).ToString("d"));
                }
                if (IsTabletRequest())
                {
                    context.AddToQueryString(FORCE_TABLET_PARAMETER, "true");
                    context.AddToQueryString(CONTEXT_DISPLAY_TYPE, ((int)DisplayType.Tablet).ToString("d"));
                }
            }

            return fm;
        }

        /// <summary>
        /// Returns true when the current account belongs to a group whose GroupId is the designers
        /// or administrators group; with no current user context, it returns false without calling
        /// the group service.
        /// </summary>
        private static bool DoesUserHaveStudioAccess()
        {
            var userContext = UserContextHolder.GetCurrentUserContext();
            if (userContext != null)
            {
                GroupServiceClient groupService = new GroupServiceClient();
                var groups = groupService.GetGroupsForAccount(userContext, ServicesHolder.AccountServiceClient.GetCurrentAccountID(userContext));
                return groups.Any(gp => gp.GroupId == "DESIGNERS GROUP" || gp.GroupId == "ADMINISTRATORS GROUP");
            }
            return false;
        }

        /// <summary>
        /// Tablet is checked before mobile, so a user agent that matches both becomes Tablet. A
        /// desktop request gets Html, ForceHTML=true and the Web display type, but no ForceStudio
        /// key.
        /// </summary>
        private static ForceMode CheckPortalTypeAndLoadForceParam(RewriteContext context)
        {
            var forceMode = ForceMode.None;
            if (IsTabletRequest())
                forceMode = SetForceModeForTablet(context);
            else if (IsMobileRequest())
                forceMode = SetForceModeForMobile(context);
            else
            {
                forceMode = ForceMode.Html;
                context.AddToQueryString(FORCE_HTML_PARAMETER, "true");
                context.AddToQueryString(CONTEXT_DISPLAY_TYPE, ((int)DisplayType.Web).ToString("d"));
            }

            return forceMode;
        }

        private static ForceMode SetForceModeForTablet(RewriteContext context)
        {            
            context.AddToQueryString(FORCE_TABLET_PARAMETER, "true");
            // The display type is written as the enum's integer value, formatted as decimal text.
            context.AddToQueryString(CONTEXT_DISPLAY_TYPE, ((int)DisplayType.Tablet).ToString("d"));
            // ForceStudio defaults to false only when the query string does not already carry it.
            if (!context.ContainsKeyInQueryString(STUDIO_LOGIN))
                context.AddToQueryString(STUDIO_LOGIN, "false");

            return ForceMode.Tablet;
        }

        /// <summary>
        /// Same steps as SetForceModeForTablet, using the mobile parameter and the mobile display
        /// type.
        /// </summary>
        private static ForceMode SetForceModeForMobile(RewriteContext context)
        {
            context.AddToQueryString(FORCE_MOBILE_PARAMETER, "true");
            context.AddToQueryString(CONTEXT_DISPLAY_TYPE, ((int)DisplayType.Mobile).ToString("d"));
            if (!context.ContainsKeyInQueryString(STUDIO_LOGIN))
                context.AddToQueryString(STUDIO_LOGIN, "false");

            return ForceMode.Mobile;
        }
        #endregion

        #region Elements Handling
        public static string GetElementRegistrationID(string fullPath)
        {
            // Looks up the configuration id for the full path as the local machine user, through
            // the shared configuration storage client.
            ConfigurationStorageServiceClient client = GetConfigurationStorageService();

            string registrationid = client.FindConfigurationIdByFullPath(new LocalMachineUserContext(), fullPath);

            return registrationid;
        }

        public static string GetFlowIdByAlias(string alias)
        {
            ConfigurationStorageServiceClient client = GetConfigurationStorageService();
            return client.GetFlowIdByAlias(new LocalMachineUserContext(), alias);
        }

        public static string GetFolderIdFromFullPath(string fullPath)
        {
            FolderServiceClient client = GetFolderServiceClient();
            Folder folder = client.GetFolderByPath(new LocalMachineUserContext(), fullPath);
            // Returns null when the folder service finds no folder at that path.
            if (folder != null)
            {
                return folder.FolderID;
            }
            return null;
        }
        #endregion

        #region Silverlight

        public static bool ShowUnSupportedBrowserPage()
        {
            // Returns true only when the current user's own groups include the designers group; a
            // user who is only an administrator gets false.
            GroupServiceClient groupService = new GroupServiceClient();
            var groups = groupService.GetMyGroups(UserContextHolder.GetCurrentUserContext());
            if (groups.Any(g => g.GroupId == "DESIGNERS GROUP"))
                return true;
            else
                return false;
        }

        #endregion

        public static ConfigurationStorageServiceClient GetConfigurationStorageService()
        {
            // Created on first use and then reused by every configuration lookup in this class.
            if (configurationStorageServiceClient == null)
                configurationStorageServiceClient = new ConfigurationStorageServiceClient();

            return configurationStorageServiceClient;
        }

        public static ElementType[] GetElementTypesForDesignerId(string designerId)
        {
            ConfigurationStorageServiceClient client = GetConfigurationStorageService();
            return client.GetElementAttributesByDesignerId(new LocalMachineUserContext(), designerId);
        }

        public static FolderServiceClient GetFolderServiceClient()
        {
            if (folderServiceClient == null)
                folderServiceClient = new FolderServiceClient();
            return folderServiceClient;
        }

        public static bool IsContentRequest()
        {
            string[] contentPage = new string[] { ".png", ".jpg", ".css", ".js", ".gif", ".bmp", ".axd", ".map", ".ts"};
            bool isContent = false;
            if (HttpContext.Current != null && HttpContext.Current.Request != null)
            {
                // Takes the text from the last '.' of the request path and compares its
                // lower-cased form with the listed extensions. For example, "/app/img/Logo.PNG"
                // gives ".png" and counts as content. A path with no dot, an unlisted extension or
                // a missing request counts as not content.
                string url = HttpContext.Current.Request.Url.AbsolutePath;
                if (url.LastIndexOf(".", StringComparison.OrdinalIgnoreCase) > 0)
                {
                    string typeUrl = url.Substring(url.LastIndexOf('.'), url.Length - url.LastIndexOf('.'));
                    if (!string.IsNullOrEmpty(typeUrl) && contentPage.Contains(typeUrl.ToLower()))
                    {
                        isContent = true;
                    }
                }
            }
            return isContent;
        }

        public static string GetCurrentInstanceName()
        {
            var currentInstanceName = ServiceClientsAspNetHelper.GetCurrentInstanceName();
            // Falls back to the server configuration's default instance name when the ASP.NET
            // helper reports no instance.
            if (string.IsNullOrEmpty(currentInstanceName))
                currentInstanceName = ServerConfigurationClient.GetServerConfiguration().DefaultInstanceName;
            return currentInstanceName;
        }

        public static string RemoveQueryStringByKey(string url, string key)
        {
            // Unlike Director's version, this also accepts relative URLs. For example,
            // "page.aspx?a=1&b=2" with key "b" gives "page.aspx?a=1", and removing the only key
            // returns the path without a '?'.
            var uri = new Uri(url, UriKind.RelativeOrAbsolute);
            // A relative URL has no Query or left part: its text after and before the "?" stands in.
            var relativePath = url.Split('?')[0];
            var newQueryString = HttpUtility.ParseQueryString(uri.IsAbsoluteUri ? uri.Query : url.Substring(relativePath.Length));
            newQueryString.Remove(key);

            var pagePathKey = uri.IsAbsoluteUri ? uri.GetLeftPart(UriPartial.Path) : relativePath;
            return newQueryString.Count > 0 ? string.Format("{0}?{1}", pagePathKey, newQueryString) : pagePathKey;
        }

        public static AbstractUserContext GetUserContextFromAuthId(string authId)
        {
            // A '+' in a query value is decoded as a space, so spaces are turned back into '+'
            // before Base64 decoding is tried.
            authId = authId.Replace(" ", "+");
            byte[] authIdBytes=null;
            // The value is tried as hex first and then as Base64. If both fail, the Base64 error
            // is logged, the bytes stay null, and the check below throws.
            try
            {
                authIdBytes = EncryptionHelper.FromHexString(authId);
            }
            catch (Exception)
            {
                try
                {
                    authIdBytes = Convert.FromBase64String(authId);
                }
                catch (Exception e)
                {
                    new Log("Encryption").LogError(null, e);
                }
            }
            if(authIdBytes == null)
                throw new Exception("AuthId is invalid");
            

            EncryptionHelper helper = new EncryptionHelper(EncryptionScheme.AESv2);
            // The decrypted text is read as "user|password", and each part is trimmed; text
            // without a '|' fails at the second index.
            string creds = helper.DefaultDecryptString(authIdBytes, SymetricalCryptographyTypes.AES);
            
            string[] sp = creds.Split('|');
            string userId = sp[0].Trim();
            string password = sp[1].Trim();

            // The marker user id "$$ACTIVEDIRECTORY$$" makes the second field a Windows account
            // name instead of a password.
            if (userId == "$$ACTIVEDIRECTORY$$")
            {
                return new WindowsLoginUserContext() { AccountName = password };
            }
            else
            {
                return new PasswordCredentialsUserContext() { UserID = userId, Password = password };
            }
            
        }

        public static WebHostWrappedUserContext GetUserContext(AuthParams authParams, HttpContext context)
        {
            // Wraps whichever context InternalGetUserContext chooses, together with the caller's
            // IP address from the request.
            return new WebHostWrappedUserContext()
            {
                WrappedUserContext = InternalGetUserContext(authParams),
                CallingIP = context.Request.UserHostAddress
            };
        }

        private static AbstractUserContext InternalGetUserContext(AuthParams authParams)
        {
            // Priority order: AuthId, then GuestAccount, SessionID, UserId with Password,
            // JWTToken, and finally whatever UserContextHolder reports as current. A UserId
            // without a Password falls through to the later options.
            if (!string.IsNullOrEmpty(authParams.AuthId))
                return GetUserContextFromAuthId(authParams.AuthId);
            else if (!string.IsNullOrEmpty(authParams.GuestAccount))
                return new GuestUserContext();
            else if (!string.IsNullOrEmpty(authParams.SessionID))
                return new SessionUserContext() { SessionValue = authParams.SessionID };
            else if (!string.IsNullOrEmpty(authParams.UserId) && !string.IsNullOrEmpty(authParams.Password))
                return new PasswordCredentialsUserContext() { UserID = authParams.UserId, Password = authParams.Password };
            else if (!string.IsNullOrEmpty(authParams.JWTToken))
                return new AccountServiceClient().GetContextFromJWTToken(authParams.JWTToken);
            else
                return UserContextHolder.GetCurrentUserContext();
        }

        public static string GetBaseURLWithInstanceName()
        {            
            string currentInstanceName = ServiceClientsAspNetHelper.GetCurrentInstanceName();
            if (string.IsNullOrWhiteSpace(currentInstanceName))
                currentInstanceName = ServerConfiguration.ServerConfigurationClient.GetServerConfiguration().DefaultInstanceName;

            string targetWithInstance = string.Format("{0}/{1}", GetBaseUri(), currentInstanceName);
            return targetWithInstance;
        }

        public static void SendResponseCode(HttpContext context, int statusCode, string message)
        {
            // Clearing first discards any buffered output, so the message is the only body.
            // TrySkipIisCustomErrors stops IIS from replacing the message with its own error page
            // for this status code.
            context.Response.Clear();
            context.Response.StatusCode = statusCode;
            context.Response.TrySkipIisCustomErrors = true;
            context.Response.Write(message);
        }
    }
    #endregion
}
