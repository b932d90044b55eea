/*
 * Code-behind for the page that lets a user choose between the designer studio and the user
 * portal. Page_Load picks, once per app domain, a CSS class for the panel below the login box,
 * depending on whether a custom LoginSubPanel.html exists. It also points the help and contact
 * links at URLs from the server configuration. Each button can store the choice in a year-long
 * PortalChoice cookie, then redirects to the matching path under the current instance.
 */
using System;
using System.Web;
using System.Web.Routing;
using System.Web.SessionState;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Runtime.Caching;
using System.Xml.Serialization;
using DecisionsFramework;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Flow.Service.Execution;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer;
using RenriZa.Code;
using ServerConf = RenriZa.ServerConfiguration.ServerConfiguration;
using RenriZa.ServerConfiguration;


namespace RenriZa
{
    public partial class SelectPortal : Page
    {
        private const string STYLE_FOR_DEFAULT_LINKS = "lf_links";

        private const string STYLE_FOR_CUSTOM_PANEL = "lf_frame";

        /// <summary>
        /// Static, so the value is shared by all requests in the app domain and computed only once.
        /// A panel file added or removed later has no effect until the domain restarts.
        /// </summary>
        private static string STYLE_FOR_UNDER_LOGIN_PANEL = null;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(STYLE_FOR_UNDER_LOGIN_PANEL))
            {
                if (File.Exists(Path.Combine(HttpRuntime.AppDomainAppPath, @"LoginSubPanel\LoginSubPanel.html")))
                {
                    STYLE_FOR_UNDER_LOGIN_PANEL = STYLE_FOR_CUSTOM_PANEL;
                }
                else
                {
                    STYLE_FOR_UNDER_LOGIN_PANEL = STYLE_FOR_DEFAULT_LINKS;
                }
            }

            ServerConf serverConfiguration = ServerConfigurationClient.GetServerConfiguration(true, true);
            // A blank URL gets a click alert, and the anchor's href is still set to that blank
            // value below.
            if (String.IsNullOrWhiteSpace(serverConfiguration.ContactUsURL))
                anc_contactUs.Attributes["Onclick"] = @"javascript:alert('ContactUs URL is not configured')";
            if (String.IsNullOrWhiteSpace(serverConfiguration.HelpURL))
                anc_getHelp.Attributes["Onclick"] = @"javascript:alert('Help URL is not configured')";
            anc_contactUs.HRef = serverConfiguration.ContactUsURL;
            anc_getHelp.HRef = serverConfiguration.HelpURL;
        }

        protected void Designer_portal_login(Object sender, EventArgs e)
        {
            // The preference is stored only when the "OpenStudio" cookie is absent and the
            // remember box is checked.
            if (Request.Cookies["OpenStudio"] == null && cb_choice_remember.Checked)
            {
                HttpCookie designerPref = new HttpCookie("PortalChoice", "DesignerPortal");
                designerPref.Expires = DateTime.Now.AddDays(365);
                Response.Cookies.Add(designerPref);
            }
            string hostServer = Helper.GetBaseUri();
            string instanceName = ServiceClientsAspNetHelper.GetCurrentInstanceName();
            // Response.Redirect(string) ends the response, so nothing after it runs.
            HttpContext.Current.Response.Redirect(string.Format("{0}/{1}/studio/", hostServer, instanceName));
        }

        protected void User_portal_login(Object sender, EventArgs e)
        {
            // An existing PortalChoice cookie is not overwritten. The Secure flag follows the
            // AddSecureCookie portal setting, read with a local machine user context.
            if (Request.Cookies["PortalChoice"] == null && cb_choice_remember.Checked)
            {
                HttpCookie userPortalPref = new HttpCookie("PortalChoice", "UserPortal");
                userPortalPref.Secure = Helper.GetPortalSettingsServiceClient().GetPortalSettings(new LocalMachineUserContext()).AddSecureCookie; 
                userPortalPref.Expires = DateTime.Now.AddDays(365);
                Response.Cookies.Add(userPortalPref);
            }
            string hostServer = Helper.GetBaseUri();
            string instanceName = ServiceClientsAspNetHelper.GetCurrentInstanceName();
            HttpContext.Current.Response.Redirect(string.Format("{0}/{1}/h/", hostServer, instanceName));
        }

        /// <summary>
        /// Returns the class cached by Page_Load, which is null until the first Page_Load in the
        /// app domain has run.
        /// </summary>
        public string GetCSSClassNameForLoginSubPanel()
        {
            return STYLE_FOR_UNDER_LOGIN_PANEL;
        }
    }
}
