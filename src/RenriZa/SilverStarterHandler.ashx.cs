/*
 * Returns the splash-screen source for the resolved theme as text/xaml. The theme name comes from
 * the "themename" cookie when present, otherwise from the portal settings read under a
 * local-machine user context. It falls back to "Default" when that lookup throws or yields no
 * theme. The class does not implement IRequiresSessionState and reads or writes no session values.
 */
using System.Linq;
using System.Web;
using System.Web.SessionState;
using DecisionsFramework.ServiceLayer.Services.Portal;
using DecisionsFramework.ServiceLayer.Services.Theme;
using DecisionsFramework.ServiceLayer.Utilities;

namespace RenriZa
{
    using System;

    using DecisionsFramework.Utilities;
    /// <summary>
    /// Splash screen handler.
    /// </summary>
    public class SilverStarterHandler : IHttpHandler
    {
        const string DefaultThemeName = "Default";
        public void ProcessRequest(HttpContext context)
        {
            string themeName = null;

            // The cookie takes priority. An empty cookie value still skips the portal lookup and
            // falls through to the default below.
            if (context.Request.Cookies["themename"] != null)
            {
                themeName = context.Request.Cookies["themename"].Value;
            }
            else
            {
                //Get the theme from the portal settings.  In the event the Portal settings are not available
                //Use the default theme name
                try
                {
                    PortalSettingsServiceClient portalSettingsService = new PortalSettingsServiceClient();
                    var portalSettings = portalSettingsService.GetPortalSettings(new LocalMachineUserContext());
                    if (portalSettings != null && !String.IsNullOrEmpty(portalSettings.Theme))
                        themeName = portalSettings.Theme;
                }
                catch
                {
                    // Only a thrown exception lands here. Null settings or an empty Theme leave
                    // themeName null, and the check below then supplies the default.
                    themeName = DefaultThemeName;
                }
            }

            //pass a null or string.empty --- no problem
            if (string.IsNullOrEmpty(themeName))
            {
                themeName = DefaultThemeName;
            }
            ThemeServiceClient themeServiceClient = new ThemeServiceClient();
            string content = themeServiceClient.GetSplashScreenSource(themeName);

            // A null or empty splash source still produces an empty XAML response, since Flush
            // runs in every case.
            context.Response.ContentType = "text/xaml";
            if (!string.IsNullOrEmpty(content))
            {
                context.Response.Write(content);
            }
            context.Response.Flush();
        }

        /// <summary>
        /// Returning true lets ASP.NET reuse an instance. The class keeps no per-request fields,
        /// only a constant.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return true;
            }
        }
    }
}
