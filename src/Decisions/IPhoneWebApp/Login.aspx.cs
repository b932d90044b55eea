/*
 * Forms login page: users who are already authenticated are sent on, and posted credentials are
 * checked by the account service.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using DecisionsFramework.ServiceLayer.Utilities;
using RenriZa.Code;

namespace Decisions.IPhoneWebApp
{
	public partial class Login : System.Web.UI.Page
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			Title = "Decisions: Login Page";

			if (Request.IsAuthenticated) Response.Redirect("~/IPhone/Default.aspx");
		}

		protected void btnLogin_Click(object sender, EventArgs e) {
			if (!IsValid) return;

			PasswordCredentialsUserContext context = new PasswordCredentialsUserContext();
			context.UserID = tbUserName.Text;
			context.Password = tbPassword.Text;

			bool isFound = false;
			try
			{
				AccountServiceClient client = new AccountServiceClient();
				// Any exception from the check, whatever its cause, is shown as invalid
				// credentials.
				client.CheckUserContext(context);
				isFound = true;
			}
			catch
			{
				lbInvalidUsername.Text = "Invalid User/Password";
				lbInvalidUsername.Visible = true;
			}

			if (isFound)
			{
				// The tab-separated user data becomes the forms-authentication name.
				// RedirectFromLoginPage issues the ticket, persistent when Remember me is checked,
				// and redirects to the return URL or the default page.
				string userData = string.Format("SUC\t{0}\t{1}\t", AccountUtilities.GetSessionValueForUserContext(context), string.Empty);
				FormsAuthentication.RedirectFromLoginPage(userData, cbRememberMe.Checked);
			}
		}
	}
}
