/*
 * Shows the last unhandled server error on first load: it unwraps the exception, clears it, then
 * fills the label and container with a fixed timeout notice or the upper-cased message and stack
 * trace.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;

namespace RenriZa
{
	public class DecisionsError : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlLink lnk;
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Literal litMessage;
		protected System.Web.UI.WebControls.Label lblErrorMsg;
		protected System.Web.UI.WebControls.Literal litLog;
		protected System.Web.UI.HtmlControls.HtmlGenericControl error_message_container;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				System.Exception exc = Server.GetLastError();
				// HttpUnhandledException wraps the page's real exception, so its inner exception
				// is shown; any other exception is reduced to its base exception.
				if (exc != null && exc is System.Web.HttpUnhandledException && exc.InnerException != null) {
					exc = exc.InnerException;
				} else if (exc != null) {
					exc = exc.GetBaseException();
				}

				// Clearing comes after the read because GetLastError returns null once the error
				// is cleared.
				Server.ClearError();
				if (exc != null)
				{
					// IsAssignableFrom also matches subclasses of TimeoutException.
					if (typeof(System.TimeoutException).IsAssignableFrom(exc.GetType())) {
						lblErrorMsg.Text = "Sorry, connection timeout error occured. Please contact your system administrator.";
						error_message_container.InnerHtml = Server.HtmlEncode(exc.Message);
					} else {
						lblErrorMsg.Text = Server.HtmlEncode(exc.Message.ToUpperInvariant());
						error_message_container.InnerHtml = Server.HtmlEncode(exc.StackTrace);
					}
				}
				else
				{
					// Reached when no error is recorded, such as a direct request for this page.
					lblErrorMsg.Text = "An unexpected error has occured. Please review logs for more details";
				}
			}
		}
	}
}
