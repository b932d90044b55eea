/*
 * Runs the sign-in form and its two ways in. A server with several instances first checks the
 * credentials, keeps them in session and sends the user to InstanceSelection.aspx, which leads
 * back here with an InstanceName. Otherwise SignIn checks the credentials and the named instance
 * before logging in.
 */
using System;
using System.ServiceModel;
using DecisionsFramework.ServiceLayer.Services.ServerManagement;
using DecisionsFramework.ServiceLayer.Utilities;
using RenriZa.Code;
using RenriZa.ServerConfiguration;

namespace RenriZa
{
    /// <summary>
    /// Sign-in page. Checks the user's credentials and signs him in through LoginHelper: with a
    /// session, in a persistent ticket when he asks to be remembered, as the guest, or, when the
    /// server hosts several instances and none is named, through the instance selection page.
    /// </summary>
    public partial class Login : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            ServerConfiguration.ServerConfiguration config = ServerConfigurationClient.GetServerConfiguration();
            string instance = Request["InstanceName"];
            // Only on the first load, because a postback runs Login_submit or Guest_submit
            // instead. Without an InstanceName, the page is simply shown.
            if (!IsPostBack && config.IsMultiInstances && !string.IsNullOrEmpty(instance))
            {
                Server server;
                // An instance that another server hosts is signed in to there.
                if (LoginHelper.CheckIfInstanceOnDifferentServer(instance, out server))
                {
                    LoginHelper.RedirectToInstanceServer(server, instance, "Login.aspx");
                    return;
                }
                // Back from the instance selection with the credentials still stored.
                if (LoginHelper.IsPasswordStoredInSession())
                {
                    // The user and password stored by Login_submit are used here. remember is
                    // false, so this return always ends in a session login.
                    SignIn(new PasswordCredentialsUserContext { UserID = LoginHelper.GetUserOnInstanceSelection(), Password = LoginHelper.GetPasswordOnInstanceSelection() }, instance, false);
                    return;
                }
            }
            btn_guest.Visible = config.EnableGuestAccount;
            cb_remember.Visible = config.ShowRememberMe;
            lnk_register.Visible = config.CanRegisterUser;
            lnk_forgot.Visible = !config.HideForgotPassword;
            // The name is filled from the cookie only on the first load, so a posted name is not
            // overwritten.
            if (!IsPostBack && Request.Cookies[LoginHelper.USERNAME_COOKIE_NAME] != null)
                txt_login_username.Text = Request.Cookies[LoginHelper.USERNAME_COOKIE_NAME].Value;
        }

        protected void Login_submit(object sender, EventArgs e)
        {
            var userContext = new PasswordCredentialsUserContext { UserID = txt_login_username.Text, Password = txt_login_password.Text };
            string instance = Request["InstanceName"];
            // With several instances and none named, this path only checks the credentials and
            // does not sign in yet.
            if (ServerConfigurationClient.GetServerConfiguration().IsMultiInstances && string.IsNullOrEmpty(instance))
            {
                if (!CheckCredentials(userContext)) return;
                LoginHelper.StoreUserForInstanceSelection(userContext.UserID);
                LoginHelper.StorePasswordForInstanceSelection(userContext.Password);
                Response.Redirect("InstanceSelection.aspx" + Request.Url.Query);
            }
            else
                SignIn(userContext, instance, cb_remember.Visible && cb_remember.Checked);
        }

        protected void Guest_submit(object sender, EventArgs e)
        {
            LoginHelper.LoginGuest(false, Request["InstanceName"]);
        }

        private bool CheckCredentials(PasswordCredentialsUserContext userContext)
        {
            try
            {
                // The check always runs against the default instance, even when another one is
                // named; SignIn checks the named instance afterwards through CheckInstance.
                LoginHelper.CheckUserContext(userContext, ServerConfigurationClient.GetServerConfiguration().DefaultInstanceName, true);
                return true;
            }
            catch (FaultException<FrameworkFault>)
            {
                // Only a FrameworkFault becomes this message; any other exception passes on to the
                // caller.
                lbl_error.Text = "Invalid User/Password";
                return false;
            }
        }

        private void SignIn(PasswordCredentialsUserContext userContext, string instance, bool remember)
        {
            if (!CheckCredentials(userContext)) return;
            // An instance that fails CheckInstance shows that exception's message and stops the
            // sign-in before any login.
            if (!string.IsNullOrEmpty(instance) && !LoginHelper.CheckInstance(instance, ex => lbl_error.Text = ex.Message)) return;
            // remember picks a login with the raw credentials. Without it, the session value that
            // AccountUtilities gives for the context is used.
            if (remember)
                LoginHelper.LoginUsingPasswordCredentials(userContext.UserID, userContext.Password, instance, true);
            else
                LoginHelper.LoginUsingSession(AccountUtilities.GetSessionValueForUserContext(userContext), instance, false,
                    userContext.UserID, false, LoginHelper.CheckIfSelectPortalPageNeedsToBeShown(userContext));
        }
    }
}
