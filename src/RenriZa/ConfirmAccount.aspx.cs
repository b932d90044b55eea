/*
 * Confirms an account using the code in the request's "id" value, then shows that account's
 * HTML-encoded name and email address. A server click on the page's anchor sends the user to
 * Login.aspx.
 */
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RenriZa
{
    public partial class ConfirmAccount : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            ankDetails.ServerClick += new EventHandler(ankDetails_ServerClick);
            string confirmationCode = Request["id"];

            AccountServiceClient client = new AccountServiceClient();
            // Confirmation runs before the lookup, and both use the same code; if no account
            // matches, the two labels are left unset.
            client.ConfirmAccount(confirmationCode);
            Account account = client.GetAccountByConfirmationCode(confirmationCode);
            if (account != null)
            {
                labelName.Text = Server.HtmlEncode(string.Format("{0} {1}", account.FirstName, account.LastName));
                labelEmail.Text = Server.HtmlEncode(account.EmailAddress);
            }
        }

        void ankDetails_ServerClick(object sender, EventArgs e)
        {
            Response.Redirect("Login.aspx");
        }
    }
}
