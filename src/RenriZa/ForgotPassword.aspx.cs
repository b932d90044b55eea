/*
 * Walks a user through password recovery on one page, across postbacks, by showing and hiding
 * groups of controls. The first submit either fetches the account's security question and shows
 * the answer panel, or asks the account service to send a reset link. The answer submit checks the
 * answer and, on a match, swaps in the new-password panel. The password submit checks the password
 * rules and sets the password, and it needs the username and answer still posted from the earlier
 * steps. Each failure is logged and shown as a generic message in the shared error label.
 */
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Configuration;
using RenriZa.ServerConfiguration;
using DecisionsFramework;


namespace RenriZa
{
    public class ForgotPassword : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm Login;
        protected System.Web.UI.WebControls.Label lbl_error;
        protected System.Web.UI.WebControls.HyperLink loginLink;
        protected System.Web.UI.HtmlControls.HtmlGenericControl enterUserNamePasswordMessage;
        protected System.Web.UI.WebControls.Label lbl_login_username;
        protected System.Web.UI.WebControls.TextBox txt_login_username;
        protected System.Web.UI.WebControls.RequiredFieldValidator validate_UsernameRequired;
        protected System.Web.UI.HtmlControls.HtmlGenericControl securityAnswerDiv;
        protected System.Web.UI.WebControls.Label lbl_question;
        protected System.Web.UI.WebControls.Label lbl_security_answer;
        protected System.Web.UI.WebControls.TextBox txt_security_answer;
        protected System.Web.UI.WebControls.RequiredFieldValidator validate_SecurityAnswerRequired;
        protected System.Web.UI.WebControls.Label lbl_Security_Answer_Error;
        protected System.Web.UI.HtmlControls.HtmlGenericControl passwordDiv;
        protected System.Web.UI.WebControls.Label lblNewPassword;
        protected System.Web.UI.WebControls.TextBox txt_NewPassword;
        protected System.Web.UI.WebControls.RequiredFieldValidator validate_NewPassword;
        protected System.Web.UI.WebControls.Label lblConfirmPassword;
        protected System.Web.UI.WebControls.TextBox txt_ConfirmPassword;
        protected System.Web.UI.WebControls.RequiredFieldValidator validate_ConfirmPassword;
        protected System.Web.UI.WebControls.CompareValidator comparePassword;
        protected System.Web.UI.WebControls.Label ChooseAssistanceOptionMessage;
        protected System.Web.UI.WebControls.RadioButtonList rbl_Choose_Assistance_Option;
        protected System.Web.UI.WebControls.Button btn_Submit;
        protected System.Web.UI.WebControls.Button btn_Submit_Answer;
        protected System.Web.UI.WebControls.Button btn_Submit_Password;
        protected System.Web.UI.HtmlControls.HtmlAnchor lnkGoBackToLogin;

        private Log log = new Log(typeof(ForgotPassword));
        /// <summary>
        /// One service client per page instance serves every account call made during the request.
        /// </summary>
        private DecisionsFramework.ServiceLayer.Services.Accounts.AccountServiceClient accountServiceClient = new AccountServiceClient();
        /// <summary>
        /// The click handlers are wired on every request, postbacks included, because a new page
        /// instance is built for each request and ASP.NET raises button click events only after
        /// Page_Load.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            btn_Submit.Click += new EventHandler(btn_Submit_Click);
            btn_Submit_Answer.Click+=new EventHandler(btn_Submit_Answer_Click);
            btn_Submit_Password.Click+=new EventHandler(btn_Submit_Password_Click);
            // Configuration is fetched and the username prefilled only on the first request, not
            // on postbacks.
            if (!this.IsPostBack)
            {
                ServerConfiguration.ServerConfiguration config = ServerConfigurationClient.GetServerConfiguration(true, true);
            
                this.Title = config.Title;
                // A query value such as ?UserId=jsmith prefills the username box, so the user need
                // not type it.
                if (Request["UserId"] != null)
                {
                    this.txt_login_username.Text = Request["UserId"];
                }
                
            }
        }
        
        /// <summary>
        /// Final step, reached only after the answer was accepted. It runs only when all page
        /// validators pass, including the required fields and the compare validator on the two
        /// password boxes. The username and answer are read from text boxes hidden in earlier
        /// steps, so it relies on their values surviving the postbacks.
        /// </summary>
        private void btn_Submit_Password_Click(object sender, EventArgs e)
        {
            if (Page.IsValid)
            {
                try
                {
                    // A password that fails this check changes nothing and ends in the error below.
                    if (!accountServiceClient.IsValidPassword(this.txt_NewPassword.Text))
                    {
                        throw new ArgumentException("The new password does not meet the password rules");
                    }
                    // The answer check and the password change happen in one service call, so the
                    // answer is verified again here rather than taken as proven by the previous
                    // step.
                    accountServiceClient.CheckSecurityAnswerAndSetPassword(this.txt_login_username.Text, this.txt_security_answer.Text, this.txt_NewPassword.Text);

                    passwordDiv.Visible = false;
                    btn_Submit_Password.Visible = false;
                    // White text is set only on the success paths of this page.
                    lbl_error.ForeColor = System.Drawing.Color.White;
                    lbl_error.Text = "Your password has been changed successfully";
                    lbl_error.Visible = true;

                    loginLink.Visible = true;
                    loginLink.Text = "\nClick here to go to the Login page";
                    // The username is passed in the login link's query string, for example
                    // Login.aspx?uname=jsmith.
                    loginLink.NavigateUrl = "Login.aspx?uname="+this.txt_login_username.Text;
                    lnkGoBackToLogin.Visible=false;
                }
                catch (Exception ex)
                {
                    // Any failure, whether from the rules check or from the service, is logged and
                    // shown as one generic message. The password panel stays visible, so the user
                    // can try again.
                    log.Error(ex);
                    lbl_error.Visible = true;
                    lbl_error.Text = "Password Assistance failed to proceed";
                }
            }
        }

        /// <summary>
        /// Second step of the question path. It asks the service whether the typed answer matches
        /// the account in the hidden username box. A match hides the answer panel and shows the
        /// password panel. A mismatch keeps the answer panel up with a message under it, so the
        /// user can try again.
        /// </summary>
        private void btn_Submit_Answer_Click(object sender, EventArgs e)
        {
            if (Page.IsValid)
            {
                try
                {
                    bool isValidSecurityAnswer = accountServiceClient.ConfirmSecurityAnswerForAccount(this.txt_login_username.Text, this.txt_security_answer.Text);
                    if (isValidSecurityAnswer)
                    {   
                        
                        lbl_error.Visible = false;
                        securityAnswerDiv.Visible = false;
                        btn_Submit_Answer.Visible = false;

                        passwordDiv.Visible = true;
                        btn_Submit_Password.Visible = true;
                    }
                    else
                    {
                        lbl_Security_Answer_Error.Text = "Incorrect Security Answer";
                        lbl_Security_Answer_Error.Visible = true;
                    }

                }
                catch (Exception ex)
                {
                    // A service error brings back the first-step controls, which are the option
                    // list, the username box and the first submit button, and it hides the
                    // password controls.
                    this.rbl_Choose_Assistance_Option.Visible = true;
                    this.ChooseAssistanceOptionMessage.Visible = true;
                    this.lbl_login_username.Visible = true;
                    this.txt_login_username.Visible = true;
                    this.btn_Submit.Visible = true;
                    this.loginLink.Visible = false;
                    this.log.Error(ex);
                    lbl_error.Visible = true;
                    lbl_error.Text = "Password Assistance failed to proceed";
                    this.passwordDiv.Visible = false;
                    this.btn_Submit_Password.Visible = false;
                }
            }

        }

        /// <summary>
        /// First step. The value "answer-security-question" leads to the question path. Any other
        /// value, including no selection (an empty SelectedValue), leads to the reset-link path.
        /// </summary>
        private void btn_Submit_Click(object sender, EventArgs e)
        {
            if (Page.IsValid)
            {
                try
                {
                    if (this.rbl_Choose_Assistance_Option.SelectedValue == "answer-security-question")
                    {
                        string question = accountServiceClient.GetSecurityQuestionForAccount(this.txt_login_username.Text);

                        // A null or empty question keeps the page on the first step and shows the
                        // generic error.
                        if (!string.IsNullOrEmpty(question))
                        {
                            this.lbl_question.Text = question;
                            this.securityAnswerDiv.Visible = true;
                            this.btn_Submit_Answer.Visible = true;
                            this.enterUserNamePasswordMessage.Visible = false;

                            this.ChooseAssistanceOptionMessage.Visible = false;
                            this.txt_login_username.Visible = false;
                            this.rbl_Choose_Assistance_Option.Visible = false;
                            this.lbl_login_username.Visible = false;
                            this.btn_Submit.Visible = false;
                        }
                        else
                        {
                            this.lbl_error.Text = string.Format("Password Assistance failed to proceed", this.txt_login_username.Text);
                            this.lbl_error.Visible = true;
                        }
                    }
                    else
                    {
                        // On the reset-link path, once the service call returns, the first-step
                        // controls are hidden and only the confirmation text and the login link
                        // remain.
                        accountServiceClient.SendResetPasswordLink(this.txt_login_username.Text);
                        this.lnkGoBackToLogin.Visible = false;
                        // The username is HTML-encoded before it goes into the label, because a
                        // Label writes its Text into the page as markup.
                        this.lbl_error.Text = "Reset password link has been sent to '" + Server.HtmlEncode(this.txt_login_username.Text) + "'";
                        this.lbl_error.Visible = true;
                        this.lbl_error.ForeColor = System.Drawing.Color.White;
                        loginLink.Text = "\nClick here to go to the Login page";
                        loginLink.NavigateUrl = "Login.aspx?uname=" + this.txt_login_username.Text;
                        loginLink.Visible = true;
                        this.enterUserNamePasswordMessage.Visible = false;
                        this.ChooseAssistanceOptionMessage.Visible = false;
                        this.txt_login_username.Visible = false;
                        this.rbl_Choose_Assistance_Option.Visible = false;
                        this.lbl_login_username.Visible = false;
                        this.btn_Submit.Visible = false;

                    }
                }
                catch (Exception ex)
                {
                    // A failure in either branch restores the first-step controls and hides the
                    // login link, so the user is back at the start with the error shown.
                    this.rbl_Choose_Assistance_Option.Visible = true;
                    this.ChooseAssistanceOptionMessage.Visible = true;
                    this.txt_login_username.Visible = true;
                    this.lbl_login_username.Visible = true;
                    this.btn_Submit.Visible = true;
                    this.loginLink.Visible = false;
                    this.log.Error(ex);
                    lbl_error.Visible = true;
                    lbl_error.Text = "Password Assistance failed to proceed"; 
                }

            }
        }
    }
}
