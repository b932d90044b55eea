/*
 * Self-registration page. Page_Load reads the portal settings, refuses the page when
 * self-registration is off, shows the terms of service and prefills the email from the UserId
 * query value. On a valid submit, btn_Register_Click creates an active user account with the
 * default groups from those settings. It then either sends a confirmation email and redirects to
 * the success page, or signs the new user in at once.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using RenriZa.Code;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.Organization;
using DecisionsFramework.Extensions;
using DecisionsFramework.ServiceLayer.Services.Portal;

namespace RenriZa
{
	public partial class Register : System.Web.UI.Page
	{
		private PortalSettings setting = new PortalSettings();
		protected void Page_Load(object sender, EventArgs e)
		{
			// Page_Load also runs on postback before the click handler, so the setting field is
			// loaded again by the time btn_Register_Click reads it.
			DecisionsFramework.ServiceLayer.Services.Portal.PortalSettingsServiceClient client = new DecisionsFramework.ServiceLayer.Services.Portal.PortalSettingsServiceClient();
			setting = client.GetPortalSettings(new LocalMachineUserContext());
			if (setting != null && !setting.AllowSelfRegisterUsers)
			{
				throw new Exception("You are not allowed to register yourself, please contact administrator");
			}
			// Any error while adding the terms is swallowed, so the form still renders without
			// them.
			try
			{
				if(!IsPostBack)
					if (!string.IsNullOrEmpty(setting.TermsOfServices))
					{
						terms_of_service.InnerHtml += GetBodyInnerHtml(setting.TermsOfServices);
					}
			}
			catch (Exception ex)
			{
			}
			if (!this.Page.IsPostBack)
			{
				if (Request["UserId"] != null)
				{
					this.txt_Email.Text = Request["UserId"];
				}
			}
		}

		/// <summary>
		/// Returns the text between the body tags, or the whole string when it has no "&lt;body".
		/// Example: "&lt;html&gt;&lt;body class=x&gt;Hi&lt;/body&gt;&lt;/html&gt;" gives "Hi". An
		/// opening tag with no closing "&gt;" gives an empty string. So does a missing
		/// "&lt;/body&gt;", since the end is then set to the start.
		/// </summary>
		public string GetBodyInnerHtml(string html)
		{
			if (string.IsNullOrEmpty(html))
			{
				return html;
			}
			int index = html.IndexOf("<body", StringComparison.OrdinalIgnoreCase);
			if (index == -1)
			{
				return html;
			}
			index = html.IndexOf('>', index + 1);
			if (index == -1)
			{
				return string.Empty;
			}
			index++;
			int bodyEnd = html.IndexOf("</body>", index, StringComparison.OrdinalIgnoreCase);
			if (bodyEnd==-1)
			{
				bodyEnd = index;
			}
			return html.Substring(index, bodyEnd - index);
		}

		/// <summary>
		/// Set only once the account was created without needing confirmation; the finally block
		/// reads it to sign the user in.
		/// </summary>
		bool _signInAfterRegistration = false;
		protected void btn_Register_Click(object sender, EventArgs e)
		{
			if (this.Page.IsValid)
			{
				try
				{
					Account account = new Account();
					account.EmailAddress = this.txt_Email.Text;
					string desc = string.Empty;
					// Builds lines such as "Name :value\r\n"; the phone line comes last and has no
					// line break.
					if (!string.IsNullOrEmpty(this.txt_Name.Text))
						desc = string.Format("{0}Name :{1}\r\n", desc, this.txt_Name.Text);
					if (!string.IsNullOrEmpty(this.txt_Address.Text))
						desc = string.Format("{0}Address :{1}\r\n", desc, this.txt_Address.Text);
					if (!string.IsNullOrEmpty(this.txt_State.Text))
						desc = string.Format("{0}State :{1}\r\n", desc, this.txt_State.Text);
					if (!string.IsNullOrEmpty(this.txt_ZIP.Text))
						desc = string.Format("{0}Zip :{1}\r\n", desc, this.txt_ZIP.Text);
					if (!string.IsNullOrEmpty(this.txt_Phone.Text))
						desc = string.Format("{0}Phone :{1}", desc, this.txt_Phone.Text);
					if (!string.IsNullOrEmpty(desc))
					{
						account.EntityDescription = string.Format("<html><body><p><span>{0}</span></p></body></html>", desc);
					}

					account.AuthenticationType = DecisionsFramework.ServiceLayer.Services.Accounts.UserAuthenticationType.UsernameandPassword;
					account.UserType = AccountType.User;
					account.CanUsePortal = true;
					account.IsActive = true;
					account.FirstName = this.txt_Name.Text;
					account.IsConfirmed = !setting.RegisteredUsersMustConfirm; // if doesn't need email confirmation then the account should be confirmed
					Address address = new Address(){AddressLine1 = this.txt_Address.Text, State = this.txt_State.Text, PostalCode = this.txt_ZIP.Text, City = this.txt_City.Text };
					
					var groups = setting.DefaultGroups;
					//add account without UserContext because at this point UserContext is not associated with the new user
					AccountServiceClient asc = new AccountServiceClient();
					// Any failure here or later in the try shows its message in lbl_Label instead
					// of leaving the page.
					asc.AddNewAccountWihtoutUserContext(account, groups, this.txt_Password.Text, address, null, this.txt_Phone.Text);

					
					if (setting.RegisteredUsersMustConfirm)
					{
						asc.SendConfirmationEmailToAccount(account.EmailAddress);
						Response.Redirect("RegistrationSuccessful.aspx");
					}
					else
					{
						_signInAfterRegistration = true;
					}
				}
				catch (Exception ex)
				{
					this.lbl_Label.Visible = true;
					this.lbl_Label.Text = ex.Message;
				}
				finally
				{
					// This runs even after an error, but the flag is only set by the last
					// statement of the try, so a failed registration never signs in.
					if (_signInAfterRegistration)
					{
						// Signs in with the email and password just entered, so the new user needs
						// no separate login.
						PasswordCredentialsUserContext credCtx = new PasswordCredentialsUserContext { UserID = this.txt_Email.Text, Password = this.txt_Password.Text };

						//Validate the user using SessionID if another user is already logged in
						string sessionId = AccountUtilities.GetSessionValueForUserContext(credCtx, true);

						//Add the created session to Cookie
						LoginHelper.LoginUsingSession(sessionId, ServiceClientsAspNetHelper.GetCurrentInstanceName(), false, this.txt_Email.Text, false, false);
					}
				}

			}
		}

	}
}
