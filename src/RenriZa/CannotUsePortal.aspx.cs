/*
 * Tells a user without portal rights that they cannot log in, naming them from the UserEmail query
 * parameter on the first load, and sends any postback to Logout.aspx by Server.Transfer.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DecisionsFramework;
using RenriZa.Code;

namespace RenriZa
{
    /// <summary>
    /// Displays a message if the user is trying to use portal login and doesnt have rights
    /// </summary>
    public partial class CannotUsePortal : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                // The email is HTML-encoded before it goes into the label, so query text is shown
                // as text rather than as markup.
                if (!String.IsNullOrEmpty(Request.QueryString["UserEmail"]))
                    lblErrorMsg.Text = String.Format("User {0} has no rights to Login to Portal", HttpUtility.HtmlEncode(Request.QueryString["UserEmail"]));
                else
                    lblErrorMsg.Text = "User has no rights to Login to Portal login";
            }
            else
            {
                Log log = new Log("CannotUsePortal");
                log.Debug("you are not allowed to use portal, we are signing it out");
                Server.Transfer(Request.ApplicationPath + "/Logout.aspx");
            }
        }

        protected void Login_submit(object sender, System.EventArgs e)
        {
            Server.Transfer(Request.ApplicationPath + "/Logout.aspx");
        }
    }
}
