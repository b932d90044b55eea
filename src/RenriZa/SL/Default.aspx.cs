/*
 * Serves the main portal page. It marks the browser as in a session and sends mobile browsers to
 * the HTML home route. It then picks the page title, loads the portal sizing settings into
 * protected fields, and emits the Silverlight object markup as a hidden form field. A page error
 * is stored in session state and turned into a redirect to the error page.
 */
using DecisionsFramework.ServiceLayer.Utilities;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Xml.Linq;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.Portal;
using RenriZa.Code;
using DecisionsFramework.ServiceLayer.WebGUI;
using System.Globalization;

namespace RenriZa.SL {
    public partial class Default : System.Web.UI.Page {
        protected string sizingBehavior;
        protected int widthForSizingBehavior;
        protected int heightForSizingBehavior;

        protected override void OnLoad(EventArgs e) {
            Response.Cookies.Add(new HttpCookie("InSession", "true"));
            XElement availableThemes = ThemeUtils.GetAvailableThemes();
            // An empty theme list is treated as a broken installation, and the page stops with an
            // exception.
            if (availableThemes.IsEmpty) throw new Exception("Something went wrong with your installation. Please review the logs to find the cause and reinstall.");

            // A browser counts as mobile if its capabilities say so or its user agent contains
            // "Mobile". An agent that also contains the tablet token excluded by the last test
            // stays on this page, and a missing user agent skips the check.
            if (Request.UserAgent != null && (Request.Browser.IsMobileDevice || Request.UserAgent.IndexOf("Mobile", StringComparison.OrdinalIgnoreCase) >= 0) && Request.UserAgent.IndexOf("iPad", StringComparison.OrdinalIgnoreCase) < 0) {
                // Redirect without an end flag ends the response here, so none of the setup below
                // runs for redirected requests.
                Response.Redirect("~/hui/home/index");
            }

            base.OnLoad(e);
            // Errors raised earlier in this method, such as the theme check, happen before this
            // handler is attached and do not reach it.
            this.Page.Error += new EventHandler(Page_Error);

            // Get the title info
            ServerConfiguration.ServerConfiguration serverConfiguration = ServerConfiguration.ServerConfigurationClient.GetServerConfiguration(true, true);

            var userContext = Code.UserContextHolder.GetCurrentUserContext();
            
            // Only the exact value "true" for ForceStudio, together with a current user context,
            // switches the user to the studio portal and takes the title from the portal's browser
            // page name.
            if(userContext != null && Request["ForceStudio"] != null && Request["ForceStudio"]=="true") {
                userContext.StudioPortal = true;
                PortalSettingsServiceClient svc = new PortalSettingsServiceClient();
                var portalInfo = svc.GetBasicSetupInfo(new LocalMachineUserContext());
                this.Title = portalInfo.BrowserWebPageName;
            }
            else {
                this.Title = serverConfiguration.Title;
            }
            // Either title source may be blank, in which case a fixed default is used. The result
            // is also kept in session state.
            if (string.IsNullOrWhiteSpace(this.Title))
                this.Title = "Decisions";
            Session["Title"] = this.Title;

            this.Context.Items["minWidth"] = 1024;
            this.Context.Items["minHeight"] = 768;

            // GET SIZING INFO
            PortalSettingsServiceClient client = new PortalSettingsServiceClient();
            var portalSettings = client.GetPortalSettings(new LocalMachineUserContext());
            // Enum.GetName turns the setting into its member name as text; a value outside the
            // enum gives null.
            sizingBehavior = Enum.GetName(typeof(PortalSizeBehavior), portalSettings.SizingBehavior);
            widthForSizingBehavior = portalSettings.WidthForSizingBehavior;
            heightForSizingBehavior = portalSettings.HeightForSizingBehavior;

            // Setup the silverlight control on the page.
            string baseUri = ResolveUrl("~/"+Helper.GetCurrentInstanceName()+"/SLUI/");
            // The browser's first preferred language is used. When the request sends none, the
            // server's current UI culture is used instead.
            ClientScript.RegisterHiddenField(
                "__slObjectBody", PortalUtil.BuildSilverlightObjectBody(
                    baseUri,
                    PortalUtil.BuildDefaultInitParams(),
                    serverConfiguration.UseGPUAcceleration,
                    Request.UserLanguages != null && Request.UserLanguages.Length > 0 ? Request.UserLanguages[0] : CultureInfo.CurrentUICulture.Name,
                    ResolveUrl
                )
            );
        }

        protected void OnLogoutClick(object sender, EventArgs e) {
            Response.Redirect("Logout.aspx", true);
        }

        private void Page_Error(object sender, EventArgs e) {
            Exception exc = Server.GetLastError();

            // The exception is kept in session under "exception" before ClearError. ClearError
            // stops the built-in error handling so that the redirect can run.
            Session["exception"] = exc;
            Server.ClearError();
            Response.Redirect(Request.ApplicationPath + "/Error.aspx");
        }
    }
}
