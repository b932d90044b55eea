/*
 * Serves the designer page. OnLoad checks that action and elementType are in Context.Items,
 * applies portal settings to the title and to Context.Items, then registers hidden fields holding
 * the init parameters and the Silverlight object body. A client callback carries form preview
 * data: RaiseCallbackEvent caches the argument and GetCallbackResult moves it into the session.
 * Unhandled page errors are stored in the session and redirected to Error.aspx.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions.ConnectionProvider;
using DecisionsFramework.ServiceLayer.Services.Connection;
using DecisionsFramework.ServiceLayer.Services.Portal;
using DecisionsFramework.ServiceLayer.Utilities;
using RenriZa.Code;
using RenriZa;
using RenriZa.ServerConfiguration;

namespace Decisions.Web
{
    public partial class DesignerHandler : System.Web.UI.Page, ICallbackEventHandler
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            Response.Cookies.Add(new HttpCookie("InSession", "true"));

            // Without both items the request is answered with 404, and Response.End stops
            // processing so the rest of OnLoad does not run.
            if (!this.Context.Items.Contains("action") || !this.Context.Items.Contains("elementType"))
            {
                this.Context.Response.StatusCode = 404;
                this.Context.Response.StatusDescription = "Invalid call context.";
                this.Context.Response.End();
            }

            Page.Error += Page_Error;

            String cbReference = ClientScript.GetCallbackEventReference(this, "arg", "callback", "context", true);

            AbstractUserContext currentUserContext = UserContextHolder.GetCurrentUserContext();

            if (currentUserContext != null)
            {

                PortalSettings settings = null;
                PortalSettingsServiceClient pssc = new PortalSettingsServiceClient();
                try
                {
                    // Settings are read with a local machine context rather than the current
                    // user's context, and only when a user context exists.
                    settings = pssc.GetPortalSettings(new LocalMachineUserContext());
                }
                finally
                {
                    pssc = null;
                }

                if (settings != null)
                {
                    // The flow alias wins when URL inference is on; the configured default title
                    // applies only when no title was set, and "Decisions" below is the last
                    // fallback.
                    if (settings.InferWebPageTitleFromUrl)
                        if (this.Context.Items.Contains("flowAlias"))
                            Title = (string) this.Context.Items["flowAlias"];
                           
                    if (String.IsNullOrWhiteSpace(Title) && !String.IsNullOrWhiteSpace(settings.DefaultWebPageTitle))
                        Title = settings.DefaultWebPageTitle;

                    // These values go into Context.Items so that later stages of the same request
                    // can read them.
                    this.Context.Items["minWidth"] = settings.MinPortalWidth;
                    this.Context.Items["minHeight"] = settings.MinPortalHeight;
                    this.Context.Items["useBrowserZoom"] = settings.UseBrowserZoom;
                }
            }

            var serverConfiguration = ServerConfigurationClient.GetServerConfiguration(true, true);

            if (String.IsNullOrWhiteSpace(Title))
                Title = "Decisions";

            String sluiPath = this.ResolveUrl("~/" + RenriZa.Helper.GetCurrentInstanceName() + "/SLUI/");

            String contextData = PortalUtil.BuildDesignerInitParams();

            //Open Feature Region: [Injection Script]
            ClientScript.RegisterHiddenField("__initParams", contextData);
            // The language passed is the browser's first preferred language, or the server's
            // current UI culture when the request sends none.
            ClientScript.RegisterHiddenField("__slObjectBody", PortalUtil.BuildSilverlightObjectBody(sluiPath, contextData, serverConfiguration.UseGPUAcceleration,
                Request.UserLanguages != null && Request.UserLanguages.Length > 0 ? Request.UserLanguages[0] : System.Globalization.CultureInfo.CurrentUICulture.Name,
                new Func<string, string>(this.ResolveUrl)));
            //Close Feature Region
        }

        /// <summary>
        /// It gets the relative path to the root of the application.
        /// </summary>
        public string GetRelativePathToRoot()
        {
            // Counts directory segments below the root: "~/a/b/Page.aspx" becomes "a/b/Page.aspx",
            // which has three segments, so two "../" are returned; a page at the root returns an
            // empty string.
            String path = this.Request.AppRelativeCurrentExecutionFilePath.Remove(0, "~/".Length).TrimStart('/').TrimEnd('/');
            String relativePath = "";
            for (int i = 0; i < path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Length - 1; i++)
            {
                relativePath += "../";
            }
            return relativePath;
        }

        protected Literal initParams;


        #region ICallbackEventHandler
        private string cachedEventArgument;

        /// <summary>
        /// Returns an empty string when no argument arrived; otherwise the data is stored under
        /// previewData in the session, and the page name FormPreview.aspx is returned to the client
        /// callback.
        /// </summary>
        public string GetCallbackResult()
        {
            if (String.IsNullOrEmpty(cachedEventArgument))
                return String.Empty;

            //Code injection for form preview
            Session["previewData"] = cachedEventArgument;
            cachedEventArgument = null;

            return "FormPreview.aspx";
        }

        /// <summary>
        /// ASP.NET calls this before GetCallbackResult in the same callback, so the argument is
        /// only cached here.
        /// </summary>
        public void RaiseCallbackEvent(string eventArgument)
        {
            //Code injection for form preview
            cachedEventArgument = eventArgument;
        }
        #endregion

        private void Page_Error(object sender, EventArgs e)
        {
            Exception exc = Server.GetLastError();

            //Handle specific exception.
            Session["exception"] = exc;
            // Clearing the error keeps ASP.NET from showing its own error page, so the redirect to
            // Error.aspx takes effect with the exception kept in the session.
            Server.ClearError();
            Response.Redirect(Request.ApplicationPath + "/Error.aspx");
        }
    }
}
