/*
 * Turns the last unhandled server error into a readable error page, classifying it to choose the
 * title text and which buttons appear. Errors mentioning an invalid user session are redirected to
 * the logout page instead. An unreachable service host gets a retry layout. Other errors read the
 * portal settings to decide whether exception details are shown. A static page method lets the
 * browser send support data, and the application's base URL is written to a hidden field.
 */
using DecisionsFramework;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.Context;
using DecisionsFramework.ServiceLayer.Services.Log;
using System;
using System.Web;
using System.Web.Management;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using RenriZa;
using System.Web.Services;

namespace RenriZa
{
    public class Error : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Label Company_Name;
        protected System.Web.UI.WebControls.Label lblMessageTitle; 
        protected System.Web.UI.HtmlControls.HtmlGenericControl RetryMsgContainer;
        protected System.Web.UI.WebControls.Label RetryingMsgFirstLabel;
        protected System.Web.UI.WebControls.Label RetryingCounterLabel;
        protected System.Web.UI.WebControls.Label RetryingMsgLastLabel;
        protected System.Web.UI.WebControls.Button ShowDetailsButton;
        protected System.Web.UI.WebControls.HyperLink SupportContactButton;
        protected System.Web.UI.WebControls.Button RetryButton;
        protected System.Web.UI.WebControls.Button LoginButton;
        protected System.Web.UI.WebControls.Label SendSupportMessage;
        protected System.Web.UI.WebControls.HiddenField BaseUrlLable;
        protected System.Web.UI.HtmlControls.HtmlTableRow Tr1;
        protected System.Web.UI.WebControls.Literal litLog;
        protected System.Web.UI.HtmlControls.HtmlGenericControl error_message_container;

        /// <summary>
        /// Callable from the browser as a page method. Any failure is rethrown as a plain Exception
        /// that carries only the original message; success returns the confirmation text.
        /// </summary>
        [WebMethod]
        public static string SendSupport()
        {
            DecisionsFramework.ServiceLayer.Services.Support.SupportServiceClient client = new DecisionsFramework.ServiceLayer.Services.Support.SupportServiceClient();
            try
            {
                client.SendSupportData();
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
            return "Your Support Request Has Been Sent";
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            String errorText = "There was an error connecting to the portal.  Please contact your System Administrator";

            if (!this.Page.IsPostBack)
            {
                // Unwraps one level. An inner exception is preferred, for example the real error
                // inside the HttpUnhandledException that ASP.NET raises for page errors. Without
                // an inner exception, GetBaseException returns the exception itself.
                Exception lastException = Server.GetLastError();
                if (lastException != null && lastException.InnerException != null)
                {
                    lastException = lastException.InnerException;
                }
                else if (lastException != null)
                {
                    lastException = lastException.GetBaseException();
                }
                // The error is cleared once it has been read, so it ends here and is not reported
                // again by ASP.NET.
                Server.ClearError();

                if (lastException != null)
                {
                    // If InvalidUserSessionException has been thrown, redirect to logout page
                    if (lastException.ToString().IndexOf("InvalidUserSessionException", StringComparison.OrdinalIgnoreCase) > 0)
                    {
                        Response.Redirect("~/logout.aspx");
                        return;
                    }

                    // Timeouts, including subclasses of TimeoutException, get a fixed title with
                    // the message as detail. Other errors use their encoded, upper-cased message
                    // as the title and the full ToString text, stack trace included, as detail.
                    if (typeof (TimeoutException).IsAssignableFrom(lastException.GetType()))
                    {
                        errorText = "Sorry, connection timeout error occured. Please contact your system administrator.";
                        error_message_container.InnerHtml =  Server.HtmlEncode(lastException.Message);
                    }
                    else
                    {
                        errorText = Server.HtmlEncode(lastException.Message).ToUpperInvariant();
                        error_message_container.InnerHtml = Server.HtmlEncode(lastException.ToString());
                    }
                    
                    // The title is upper-cased by this point, so the prefix and its replacement
                    // are in capitals. The replacement is also the exact text tested below to pick
                    // the retry layout.
                    if(errorText.StartsWith("THERE WAS NO ENDPOINT LISTENING AT", StringComparison.OrdinalIgnoreCase))
                        errorText = "UNABLE TO CONNECT TO SERVICE HOST MANAGER";
                }
                else
                {
                    errorText = "An unexpected error has occured. Please review logs for more details";
                }

                // Only the connection failure gets the retry controls, and on that path the portal
                // settings service is not called.
                if (errorText == "UNABLE TO CONNECT TO SERVICE HOST MANAGER")
                {
                    RetryButton.Visible = true;
                    RetryMsgContainer.Visible = true;
                    LoginButton.Visible = false;
                    SupportContactButton.Visible = false;
                }
                else
                {
                    DecisionsFramework.ServiceLayer.Services.Portal.PortalSettings settings = null;
                    DecisionsFramework.ServiceLayer.Services.Portal.PortalSettingsServiceClient client = new DecisionsFramework.ServiceLayer.Services.Portal.PortalSettingsServiceClient();

                    try
                    {
                        // Details are shown only when the settings load and allow it. A null
                        // result or any exception from the call hides them.
                        settings = client.GetPortalSettings(new DecisionsFramework.ServiceLayer.Utilities.LocalMachineUserContext());
                        if (settings != null)
                        {
                            this.Company_Name.Text = settings.SloganText;
                            ShowErrorDetails(settings.ShowDetailLinkOnErrorDialog);
                        }else
                        {
                            ShowErrorDetails(false);
                        }
                    }
                    catch (Exception)
                    {
                        ShowErrorDetails(false);
                    }

                 }

                string domain = "/";
                string[] appPath = Request.ApplicationPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                if (appPath != null && appPath.Length > 0)
                    domain = appPath[0];
                if (Request.ApplicationPath != null)
                    BaseUrlLable.Value = String.Format("{0}://{1}/{2}", Request.Url.Scheme, Request.Url.Authority, domain); 
                this.lblMessageTitle.Text = errorText;
            }
        }
        /// <summary>
        /// Shows or hides the details button and the exception text container together, so one is
        /// never visible without the other.
        /// </summary>
        private void ShowErrorDetails(bool show)
        {
                ShowDetailsButton.Visible = show;
                error_message_container.Visible = show;
        }
    }
}
