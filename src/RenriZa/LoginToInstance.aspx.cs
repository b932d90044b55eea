/*
 * Lets a user who is already signed in to the console pick one of their running instances and log
 * into it. Page_Load checks that the request carries a principal whose identity holds a
 * password-credentials user context. It fills the instance drop-down on the first request and
 * redirects to Login.aspx if any check fails or no instance is listed. Login_submit reuses that
 * stored context to hand off to another hosting server when needed, probe the instance with
 * CheckInstance, and log in with a session value. Failures are logged and shown through ShowError.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using DecisionsFramework;

namespace RenriZa
{
    public partial class LoginToInstance : System.Web.UI.Page
    {
        private static Log log = new Log(typeof(Login));

        /// <summary>
        /// Set only by Page_Load. ASP.NET runs Page_Load before button click handlers on a
        /// postback, so Login_submit sees the value from the same request.
        /// </summary>
        private DecisionsFramework.ServiceLayer.Utilities.PasswordCredentialsUserContext passwordCredentialsUserContext;

        protected void Page_Load(object sender, EventArgs e)
        {
            // if we aren't authenticated to the console redirect them back to the login page
            if (Request.IsAuthenticated && Context != null && Context.User != null)
            {
                var console_user = Context.User as Code.DecisionsPrincipal;
                if (console_user != null)
                {
                    var console_identity= console_user.Identity as Code.DecisionsIdentity;
                    if (console_identity != null)
                    {
                        passwordCredentialsUserContext = console_identity.UserContext as DecisionsFramework.ServiceLayer.Utilities.PasswordCredentialsUserContext; ;
                        if (passwordCredentialsUserContext != null)
                        {
                            // The list is filled only on the first request; on postbacks the items
                            // the control already holds are kept, so the selection survives.
                            if (!IsPostBack)
                            {
                                ddlInstance.Items.Clear();
                                foreach (string instance in ServerConfiguration.ServerConfigurationClient.GetRunningUserInstances(passwordCredentialsUserContext, passwordCredentialsUserContext.UserID))
                                {
                                    ddlInstance.Items.Add(instance);
                                }
                            }
                            // An empty list falls through to the redirect, so a user with no
                            // running instances goes back to Login.aspx.
                            if (ddlInstance.Items.Count > 0)
                                return;
                        }
                    }
                }
            }
            // Passing true ends the response here, so no click handler runs for a request that
            // fails the checks.
            Response.Redirect("Login.aspx", true);
        }

        /// <summary>
        /// Event handler for the login button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public void Login_submit(object sender, EventArgs eventArgs)
        {
            if (passwordCredentialsUserContext == null)
                return;

            if (string.IsNullOrEmpty(ddlInstance.SelectedValue))
            {
                return;
            }

            try
            {
                // The control instance skips the hosting-server lookup and goes straight to the
                // connection check.
                if (!string.Equals(ddlInstance.SelectedValue, "Decisions.CONTROLINSTANCE", StringComparison.OrdinalIgnoreCase))
                {
                    DecisionsFramework.ServiceLayer.Services.ServerManagement.Server serverDetails =
                        ServerConfiguration.ServerConfigurationClient.GetServerHostingInstance(passwordCredentialsUserContext, ddlInstance.SelectedValue);
                    ServerConfiguration.ServerConfiguration config = ServerConfiguration.ServerConfigurationClient.GetServerConfiguration();
                    // The handoff happens only when the hosting server's default address differs
                    // from the host in the request URL and its name differs from this server's
                    // configured name.
                    if (serverDetails != null && serverDetails.DefaultAddress != Request.Url.Host)
                    {
                        if (serverDetails.ServerName != config.ServerName)
                        {
                            LoginHelper.LoginToInstanceServer(
                                passwordCredentialsUserContext, 
                                passwordCredentialsUserContext.UserID, 
                                ddlInstance.SelectedValue, 
                                serverDetails.DefaultAddress);
                        }
                    }
                }

                // CheckInstance has already shown its own error, so a failed check just stops
                // here.
                if (!CheckInstance(ddlInstance.SelectedValue))
                    return;

                string accountIdAndKey = Code.AccountUtilities.GetSessionValueForUserContext(passwordCredentialsUserContext);
                LoginHelper.LoginUsingSession(accountIdAndKey, ddlInstance.SelectedValue, false);
            }
            catch (Exception ex)
            {
                // Any failure in the lookup, handoff or session login is logged and its message is
                // put in the error label.
                ShowError(ex, ex.Message);
            }
        }

        /// <summary>
        /// Check to see if we can connect to the designated instance
        /// </summary>
        /// <param name="instanceName">Instance Name</param>
        /// <returns>bool</returns>
        private bool CheckInstance(string instanceName)
        {
            if (string.IsNullOrEmpty(instanceName)) throw new ArgumentNullException("instanceName");
            bool retVal = true;
            try
            {
                // Setup throwing is taken to mean the instance is not running, so the catch turns
                // it into a false result.
                Code.ServiceClientsAspNetHelper.Setup(instanceName); // see if we can actually setup the service clients. That means it is running
            }
            catch (Exception ex)
            {
                retVal = false;
                log.LogError(this, ex, $"Error connecting to instance {instanceName}");
                ShowError(ex, $"Error connecting to instance {instanceName}");
            }
            return retVal;
        }

        /// <summary>
        /// Logs with the exception when there is one, then shows the message in lbl_error, which
        /// stays visible for the rest of the response.
        /// </summary>
        private void ShowError(Exception ex, string errorMessage)
        {
            if (ex == null)
                log.LogError(null, errorMessage);
            else
                log.LogError(null, ex, errorMessage);
            this.lbl_error.Text = errorMessage;
            this.lbl_error.Visible = true;
        }
    }
}
