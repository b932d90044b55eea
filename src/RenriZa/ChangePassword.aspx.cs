/*
 * Changes a user's password from a form. Page_Load decides the mode: with a UserEmail query
 * parameter, the user name is fixed to that email and its field is hidden, and btn_Submit_Click
 * calls ChangeUserPassword; otherwise it builds password credentials from the typed user name and
 * calls ChangePassword. Both paths first check the new password against the service's rules, and
 * they report success, bad credentials or other failures in lbl_error.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using DecisionsFramework.ServiceLayer.Services.Connection;
using System.Drawing;

namespace RenriZa
{
    public partial class ChangePassword : System.Web.UI.Page
    {
        /// <summary>
        /// Not kept between requests: Page_Load sets it again on every request, postbacks included,
        /// before the click handler reads it.
        /// </summary>
        Boolean changePasswordOfEmailAddress;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(Request.QueryString["UserEmail"]))
            {
                this.changePasswordOfEmailAddress = true;
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "clientscript", "<script>document.getElementById('user_name_container').style.visibility = 'Hidden';" +
                    "document.getElementById('pHeader').style.visibility = 'Hidden';" +
                    "document.getElementById('user_name_container').style.height = '0px';" +
                    "document.getElementById('pHeader').style.height = '0px';" +
                    "document.getElementById('user_name_container').style.position = 'Absolute';</script>");
                // This runs on postbacks too, so in this mode the submitted user name is always
                // the query string email.
                this.txt_login_username.Text = Request.QueryString["UserEmail"].ToString();
                this.lblPassword.Text = "Old Password:";
            }
        }

        protected void btn_Submit_Click(object sender, EventArgs e)
        {
            if (this.Page.IsValid)
            {
                try
                {
                    AccountServiceClient service = new AccountServiceClient();
                    // If the new password fails the rules in email mode, control falls to the else
                    // branch, whose second check also fails and shows the rules message.
                    if (this.changePasswordOfEmailAddress && service.IsValidPassword(this.txt_NewPassword.Text))
                    {
                        service.ChangeUserPassword(this.txt_login_username.Text, this.txt_Password.Text, this.txt_NewPassword.Text);
                    }
                    else
                    {
                        if (service.IsValidPassword(this.txt_NewPassword.Text) == true)
                        {
                            DecisionsFramework.ServiceLayer.Utilities.PasswordCredentialsUserContext passwordCredentialsUserContext
                                = new DecisionsFramework.ServiceLayer.Utilities.PasswordCredentialsUserContext()
                            {
                                UserID = this.txt_login_username.Text,
                                Password = this.txt_Password.Text 
                            };
                            service.ChangePassword(passwordCredentialsUserContext, this.txt_Password.Text, this.txt_NewPassword.Text);
                        }
                        else
                        {
                            this.lbl_error.Visible = true;
                            this.lbl_error.Text = "The new password does not meet the password rules";
                            return;
                        }
                    }

                    this.lbl_error.Visible = true;
                    this.lbl_error.ForeColor = Color.Black;
                    this.lbl_error.Font.Bold = true;
                    // Label text is rendered as markup, so the line break and the login link
                    // appear as HTML.
                    this.lbl_error.Text = "Your Password has been changed.</br> <a href=\"Login.aspx\">Click here to Login</a>";
                    // Hiding the form and the back link leaves only the success message on the
                    // page.
                    this.hide_on_change_password.Visible = false;
                    this.lnkGoBackToLogin.Visible = false;
                }
                catch (System.ServiceModel.FaultException<DecisionsFramework.ServiceLayer.Utilities.FrameworkFault>)
                {
                    // Service faults are reported as bad credentials, and any other exception gets
                    // the generic message below.
                    this.lbl_error.Visible = true;
                    this.lbl_error.Text = "Invalid User/Password";
                }
                catch (Exception)
                {
                    this.lbl_error.Visible = true;
                    this.lbl_error.Text = "Error Changing Password, Contact System Administrator";
                }
            }
        }
    }
}
