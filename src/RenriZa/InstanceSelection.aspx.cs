/*
 * Lets a user who has already given credentials pick one of their running instances and log into
 * it. The first load fills the drop-down with the user's running instances. On submit, the page
 * resolves the instance, then either redirects for SSO or builds a Windows or password user
 * context. It checks that context against the default instance and logs in on the instance's own
 * server or through a session. Errors are shown in lbl_error, and the session entry for instance
 * selection is removed after the attempt.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RenriZa.Code;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities;
using RenriZa.ServerConfiguration;

using ServerClient = RenriZa.ServerConfiguration.ServerConfigurationClient;
using System.ServiceModel;

namespace RenriZa
{ 
    public partial class InstanceSelection : System.Web.UI.Page
    {
        /// <summary>
        /// The user from the login helper wins, and the userid request value is only a fallback.
        /// </summary>
        private string userName;
        private string password;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                userName = LoginHelper.GetUserOnInstanceSelection() ?? Request["userid"]?.ToString();
                //We get the running instances of the user
                string[] allRunningInstances = ServerClient.GetRunningUserInstances(userName);
                select_instance.Items.Clear();
                //Then we loop for all the running instances and set it to drop down
                foreach (string strInstance in allRunningInstances)
                {
                    select_instance.Items.Add(strInstance);
                }

            }
        }

        protected void Login_submit(object sender, EventArgs e)
        {
            try
            {
                userName = LoginHelper.GetUserOnInstanceSelection() ?? Request["userid"]?.ToString();
                string instanceNameFromReturnUrl = GetInstanceNameFromReturnUrl();

                if (string.IsNullOrWhiteSpace(userName))
                    throw new Exception("Username is not provided");
                // Either a drop-down choice or an instance named in the ReturnUrl is enough, and
                // the drop-down choice takes precedence.
                if (string.IsNullOrWhiteSpace(select_instance.SelectedValue) &&
                    string.IsNullOrWhiteSpace(instanceNameFromReturnUrl))
                    throw new Exception("Instance is not selected");

                string selectedInstance = select_instance.SelectedValue;
                if (string.IsNullOrWhiteSpace(selectedInstance) && !string.IsNullOrWhiteSpace(instanceNameFromReturnUrl))
                {
                    selectedInstance = instanceNameFromReturnUrl;
                }

                // SSO selection skips the credential check and redirects to the login page with
                // the instance name, ending the request.
                if (Request["SSOInstanceSelection"] != null)
                {
                    Response.Redirect("Login.aspx?InstanceName=" + selectedInstance, true);
                    return;
                }

                AbstractUserContext userContext = null;
                // autologin builds a Windows context from the account name alone; otherwise the
                // helper supplies the password held for instance selection.
                if (Request["autologin"] != null)
                {
                    userContext = new WindowsLoginUserContext() { AccountName = userName };
                }
                else
                {
                    string password = LoginHelper.GetPasswordOnInstanceSelection();
                    userContext = new PasswordCredentialsUserContext()
                    {
                        UserID = userName,
                        Password = password
                    };
                }

                // Credentials are checked against the server's default instance, not the chosen
                // one, and a failure returns without setting any error text.
                if (!CheckUserContext(userContext, ServerClient.GetServerConfiguration().DefaultInstanceName))
                    return;

                DecisionsFramework.ServiceLayer.Services.ServerManagement.Server server;
                // An instance hosted elsewhere is handed to its server; otherwise CheckInstance
                // reports problems into lbl_error through the callback, and login goes ahead only
                // when it returns true.
                if (LoginHelper.CheckIfInstanceOnDifferentServer(selectedInstance, out server))
                {
                    LoginHelper.LoginToInstanceServer(userName, selectedInstance, server);
                }
                else if (LoginHelper.CheckInstance(selectedInstance, (ex) => { lbl_error.Text = ex.Message; }))
                {
                    // Logs in the user context and passes its session value, with the instance, to
                    // the session login.
                    var sessionUserContext = ServicesHolder.AccountServiceClient.LoginUser(userContext);
                    LoginHelper.LoginUsingSession(
                        sessionUserContext.SessionValue,
                        selectedInstance, false,
                        userName, false, LoginHelper.CheckIfSelectPortalPageNeedsToBeShown(userContext));
                }
            }
            catch (Exception ex)
            {
                lbl_error.Text = ex.Message;
            }
            HttpContext.Current.Session.Remove("SecuredUserToSelectInstance");
        }

        private bool CheckUserContext(AbstractUserContext userContext, string instanceName)
        {
            // Any exception from the helper's check, a framework fault or otherwise, means the
            // credentials are treated as wrong.
            bool isCredentialsCorrect = true;
            try
            {
                LoginHelper.CheckUserContext(userContext, instanceName, true);
            }
            catch (FaultException<FrameworkFault>) 
            {
                isCredentialsCorrect = false;                
            }
            catch(Exception)
            {
                isCredentialsCorrect = false;                
            }

            return isCredentialsCorrect;

        }

        private string GetInstanceNameFromReturnUrl()
        {
            string instanceName = null;

            ServerConfiguration.ServerConfiguration serverConfiguration = ServerClient.GetServerConfiguration(true, true);
            // ReturnUrl is consulted only on multi-instance servers; on a single-instance server
            // the result is always null.
            if (serverConfiguration.IsMultiInstances)
            {
                var returnUrl = Request.QueryString["ReturnUrl"];
                if (!string.IsNullOrWhiteSpace(returnUrl))
                {
                    instanceName = ServiceClientsAspNetHelper.GetInstanceNameFromRawURL(returnUrl);
                }
            }
            return instanceName;
        }
    }
}
