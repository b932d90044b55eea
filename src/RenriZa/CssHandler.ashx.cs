/*
 * Serves the active theme's CSS as a text/css response. The theme name comes from the "themename"
 * cookie when it is present. Otherwise it comes from the portal settings, read under a
 * local-machine user context, and falls back to the default name when that yields nothing. The
 * theme service then returns the CSS object. Its start and stop colors are stored in the session,
 * which needs IRequiresSessionState, before the CSS text is written.
 */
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
    /// CSS Handler.
    /// </summary>
    public class CssHandler : IHttpHandler, IRequiresSessionState
    {
        const string DefaultThemeName = "Decisions";
        public void ProcessRequest(HttpContext context)
        {
            string themeName = null;

            // The cookie takes priority. Even an empty cookie value skips the portal lookup and
            // ends at the default below.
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
                    // themeName null, and the empty check below then supplies the same default.
                    themeName = DefaultThemeName;
                }
            }
            ThemeCss themeCss = null;

            //pass a null or string.empty --- no problem
            if (string.IsNullOrEmpty(themeName))
            {
                themeName = DefaultThemeName;
            }
            ThemeServiceClient themeServiceClient = new ThemeServiceClient();
            themeCss = themeServiceClient.GetThemeCss(themeName);

            context.Response.ContentType = "text/css";
             
            // A null theme still gives an empty text/css response, because ContentType is set
            // above and Flush runs in every case. Each color overwrites its session entry only
            // when it is non-empty, so earlier session values otherwise persist.
            if (themeCss != null)
            {
                //we really only need this if the css has been set
                if (!string.IsNullOrEmpty(themeCss.StartColor))
                    context.Session["StartColor"] = themeCss.StartColor;
                if (!string.IsNullOrEmpty(themeCss.StopColor))
                    context.Session["StopColor"] = themeCss.StopColor;

                if (!string.IsNullOrEmpty(themeCss.Css))
                    context.Response.Write(themeCss.Css);
            }
            context.Response.Flush();
        }

        /// <summary>
        /// Returning false means ASP.NET does not reuse one instance across requests.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
