/*
 * Serves the portal logo as PNG bytes, or the login-page logo when a loginlogo parameter is
 * present, and caches each variant under its own key. On a cache miss the bytes come from the
 * portal settings, then from css/images/logo.png under the application base, then from the theme's
 * LogoImage resource.
 */
using System;
using System.Web;
using System.IO;
using RenriZa;

using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.Portal;

namespace RenriZa
{
    /// <summary>
    /// Summary description for GetLogo
    /// </summary>
    public class GetLogo : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            // Only the parameter's presence counts, so loginlogo= with an empty value still
            // selects the login variant.
            bool isLoginLogo = context.Request["loginlogo"] != null;
            string cacheKey = isLoginLogo ? "LoginLogo" : "Logo";
            byte[] res = null;
            if (context.Cache[cacheKey] != null)
            {
                res = context.Cache[cacheKey] as byte[];
            }
            else
            {
                try
                {
                    PortalSettingsServiceClient portalClient = new PortalSettingsServiceClient();
                    var settings = portalClient.GetPortalSettings(new LocalMachineUserContext());
                    if (settings != null)
                    {
                        // The login logo is used only when the settings ask for a distinct one and
                        // it has bytes; otherwise the main logo is served even for a login
                        // request.
                        if (isLoginLogo && settings.DifferentLoginLogo && settings.LoginLogo != null && settings.LoginLogo.Length > 0)
                        {
                            res = settings.LoginLogo;
                        }
                        else
                        {
                            res = settings.Logo;
                            isLoginLogo = false;
                        }
                    }
                }
                catch
                {
                    // A failure reaching the settings service falls through to the file fallbacks
                    // instead of failing the request.
                    res = null;
                }
                if (res == null)
                {
                    string imagePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "css", "images", "logo.png");
                    if (File.Exists(imagePath))
                    {
                        res = File.ReadAllBytes(imagePath);
                    }
                }                
                if(res == null)
                {
                    string defaultLogoImageUrl = ThemeUtils.GetThemeResourceUrl(context.Server.MapPath("~"), "LogoImage");
                    // The theme URL is parsed as absolute, and its path is made app-relative and
                    // mapped to a physical file.
                    string defaultLogoImageFile = context.Server.MapPath(VirtualPathUtility.ToAppRelative(new Uri(defaultLogoImageUrl).AbsolutePath));
                    if (File.Exists(defaultLogoImageFile))
                        res = File.ReadAllBytes(defaultLogoImageFile);
                }
                context.Cache[cacheKey] = res;
            }
            context.Response.ContentType = "image/png";
            // Expires is in minutes, so clients may reuse the image for one day.
            context.Response.Expires = 1440;
            if (res != null)
            {
                context.Response.OutputStream.Write(res, 0, res.Length);
            }
            context.Response.Flush();
        }

        /// <summary>
        /// The handler keeps no per-request fields, only the application cache, so one instance can
        /// be shared.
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
