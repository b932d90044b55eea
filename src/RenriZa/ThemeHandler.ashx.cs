/*
 * Serves theme data over HTTP, choosing its output from the query string. It can return a per-user
 * theme name, a theme's timestamp, the theme XML itself (plain or zipped), a theme definition, or
 * the list of available themes. It can also drop a cached zip. The zipped form of each theme is
 * built once and kept in application state under a "<theme>.compressed" key, which the reset
 * request removes. The last theme requested is kept in session state, so the gradient colors are
 * fetched only when the theme changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Services;
using System.Web.SessionState;
using System.Xml;
using System.Xml.Linq;
using DecisionsFramework;
using Ionic.Zip;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.Config;
using DecisionsFramework.ServiceLayer.Services.Theme;

namespace RenriZa {
    /// <summary>
    /// The handler keeps no per-request instance state; the only field is the static log.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class ThemeHandler : IHttpHandler, IRequiresSessionState {

        private static Log log = new Log("ThemeHandler");

        /// <summary>
        /// Query parameters are checked in a fixed order: userId first, then theme, reset,
        /// themeDefinition, and otherwise the list of available themes. Only the first one present
        /// is acted on.
        /// </summary>
        public void ProcessRequest(HttpContext context) {
            try
            {
                // XML is the default content type; the timestamp and compress branches replace it.
                context.Response.ContentType = "text/xml";
                XElement element = null;
                
                string userId = context.Request.QueryString["userId"];
                string requestedTheme = context.Request.QueryString["theme"];
                string themeDefinition = context.Request.QueryString["themeDefinition"];
                string compress = context.Request.QueryString["compress"];
                string timestamp = context.Request.QueryString["timestamp"];
                string reset = context.Request.QueryString["reset"];


                if (!String.IsNullOrEmpty(userId))
                {
                    element = GetThemeName(userId);
                }
                else if (!string.IsNullOrEmpty(requestedTheme))
                {
                    // Only the presence of timeSpan is checked. When it is missing, the exception
                    // goes to the general catch and is rethrown.
                    string timeSpanStr = context.Request.QueryString["timeSpan"];
                    if (string.IsNullOrEmpty(timeSpanStr))
                        throw new Exception("Timespan is not passed correctly to load the theme.");

                    // Convert.ToString turns a missing session value into an empty string, so a
                    // session's first theme request always counts as a change.
                    string lastTheme = Convert.ToString(context.Session["LastTheme"]);

                    //If a Theme is changed load the gradient colors
                    if (lastTheme != requestedTheme)
                    {
                        // The theme service is called only when the theme differs from the last
                        // one. A color left empty keeps its earlier session value.
                        ThemeServiceClient client = new ThemeServiceClient();
                        ThemeCss themeCssObj = client.GetThemeCss(requestedTheme);
                        if (themeCssObj != null)
                        {
                            if (!String.IsNullOrEmpty(themeCssObj.StartColor))
                                context.Session["StartColor"] = themeCssObj.StartColor;
                            if (!String.IsNullOrEmpty(themeCssObj.StopColor))
                                context.Session["StopColor"] = themeCssObj.StopColor;
                        }
                    }
                    // This is stored after the comparison, so a repeat request for the same theme
                    // skips the service call.
                    context.Session["LastTheme"] = requestedTheme;

                    // A timestamp request is answered as plain text and gets no caching headers.
                    if (!String.IsNullOrEmpty(timestamp))
                    {
                        context.Response.ContentType = "text/plain";
                        context.Response.Output.Write(ThemeUtils.GetThemeTimestamp(requestedTheme));
                    }
                    else
                    {
                        // Every full theme response is marked publicly cacheable for 30 days and
                        // shares one constant ETag.
                        context.Response.Cache.SetCacheability(HttpCacheability.Public);
                        context.Response.Cache.SetMaxAge(TimeSpan.FromDays(30));
                        context.Response.Cache.SetETag("\"static\"");

                        if (!String.IsNullOrEmpty(compress))
                        {
                            //check if we cached the compressed theme.
                            MemoryStream cachedThemeZip = null;

                            // For example, theme "Blue" uses the key "Blue.compressed", the same
                            // key the reset branch builds.
                            String themeCompressedNameTag = String.Format("{0}.compressed", requestedTheme);
                            if (context.Application[themeCompressedNameTag] != null)
                            {
                                // The "as" cast yields null for a value of any other type, and
                                // that leads to a rebuild below.
                                cachedThemeZip = context.Application[themeCompressedNameTag] as MemoryStream;
                            }

                            //why wasn't it cached?
                            if (cachedThemeZip == null)
                            {
                                // The zip holds a single entry, theme.xml, with the theme XML as
                                // text in the system default encoding.
                                String theme = ThemeUtils.GetTheme(requestedTheme).ToString();
                                cachedThemeZip = new MemoryStream();
                                using (ZipFile zip = new ZipFile())
                                {
                                    zip.CompressionLevel = Ionic.Zlib.CompressionLevel.BestSpeed;
                                    zip.AddEntry("theme.xml", theme, Encoding.Default);
                                    zip.Save(cachedThemeZip);
                                }
                                // The application lock is held only around the store.
                                context.Application.Lock();
                                context.Application[themeCompressedNameTag] = cachedThemeZip;
                                context.Application.UnLock();
                            }

                            if (cachedThemeZip != null)
                            {
                                // With buffering off, the content type, cookie and headers must
                                // all be set before WriteTo sends the body. WriteTo writes the
                                // whole stream whatever its Position is, so the shared cached
                                // stream can be served again.
                                context.Response.BufferOutput = false;
                                context.Response.ContentType = "application/octet-stream";
                                SetCookie(context, requestedTheme);
                                context.Response.AddHeader("content-disposition", "attachment; filename=theme.zip");
                                context.Response.AddHeader("content-transfer-encoding", "binary");
                                context.Response.AddHeader("Content-Length", cachedThemeZip.Length.ToString());
                                cachedThemeZip.WriteTo(context.Response.OutputStream);
                            }
                        }
                        else
                        {
                            // The element is written out after the branches end.
                            element = ThemeUtils.GetTheme(requestedTheme);
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(reset))
                {
                    // Removing the cached zip makes the next compressed request for this theme
                    // rebuild it from the current theme XML.
                    String themeCompressedNameTag = String.Format("{0}.compressed", reset);
                    if (context.Application[themeCompressedNameTag] != null)
                    {
                        context.Application.Lock();
                        context.Application.Remove(themeCompressedNameTag);
                        context.Application.UnLock();
                    }
                }
                else if (!String.IsNullOrEmpty(themeDefinition))
                {
                    element = ThemeUtils.GetThemeDefinition(themeDefinition);
                }
                else
                {
                    element = ThemeUtils.GetAvailableThemes();
                }

                // The element is null after the compressed, timestamp and reset branches, so
                // nothing more is written for them.
                if (element != null)
                {
                    using (XmlWriter writer = XmlWriter.Create(context.Response.Output))
                    {
                        element.WriteTo(writer);
                    }
                }
            }
            catch (System.ServiceModel.FaultException<DecisionsFramework.ServiceLayer.Utilities.FrameworkFault> fault)
            {
                // Only the invalid-session error code leads to a redirect. For any other fault the
                // response ends with whatever was already written.
                if (fault.Detail != null)
                {
                    if (fault.Detail.ErrorCode == Decisions.Web.Constants.ERROR_INVALID_USER_SESSION)
                    {
                        log.Debug("It is an invalid session, we are signing it out");
                        // End stops the rest of the request after the redirect is issued.
                        context.Response.Redirect("Logout.aspx");
                        context.Response.End();
                    }
                }
            }
            catch (Exception e)
            {
                // Every other exception is thrown again to the hosting pipeline.
                throw e;
            }
        }

        /// <summary>
        /// The incoming themename cookie is reused when present, otherwise a new one is made.
        /// Either way it carries the theme name and expires 30 days from DateUtilities.Now().
        /// </summary>
        private void SetCookie(HttpContext context, String theme)
        {
            if (context.Request.Cookies["themename"] != null)
            {
                context.Request.Cookies["themename"].Value = theme;
                context.Request.Cookies["themename"].Expires = DateUtilities.Now().AddDays(30);
                context.Response.SetCookie(context.Request.Cookies["themename"]);
            }
            else
            {
                HttpCookie cookie = new HttpCookie("themename");
                cookie.Value = theme;
                cookie.Expires = DateUtilities.Now().AddDays(30);
                context.Response.Cookies.Add(cookie);
            }
        }

        /// <summary>
        /// Returning true allows one instance to serve many requests, which works because all
        /// request data stays in locals.
        /// </summary>
        public bool IsReusable {
            get {
                return true;
            }
        }

        /// <summary>
        /// The comparison ignores case, so "administrator account" gets "Blue" and any other id,
        /// such as "jdoe", gets "Gray".
        /// </summary>
        private XElement GetThemeName(string userId) {
            XElement themeName = new XElement("theme");
            if (String.Compare(userId, "ADMINISTRATOR ACCOUNT", StringComparison.OrdinalIgnoreCase) == 0)
            {
                themeName.SetAttributeValue("name", "Blue");
            }
            else
            {
                themeName.SetAttributeValue("name", "Gray");
            }
            return themeName;
        }

    }
}
