/*
 * Shows a message for the last server error on the first load only. It unwraps the exception,
 * clears the error, and fills the label and the detail container, HTML-encoding every exception
 * text it shows.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace RenriZa.SL
{
    public partial class Error : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                Exception exc = Server.GetLastError();

                // An HttpUnhandledException wrapper is removed one level, down to the exception
                // the page threw; any other exception is followed down to its innermost cause.
                if (exc != null && exc is HttpUnhandledException && exc.InnerException != null)
                {
                    exc = exc.InnerException;
                }
                else if (exc != null)
                {
                    exc = exc.GetBaseException();
                }

                Server.ClearError();

                if (exc != null)
                {
                    // Timeouts, including derived types, get a fixed message with the raw message
                    // as detail. All other exceptions show the upper-cased message and the stack
                    // trace.
                    if (typeof(TimeoutException).IsAssignableFrom(exc.GetType()))
                    {
                        lblErrorMsg.Text = "Sorry, connection timeout error occured. Please contact your system administrator.";
                        error_message_container.InnerHtml = Server.HtmlEncode(exc.Message);
                    }
                    else
                    {
                        lblErrorMsg.Text = Server.HtmlEncode(exc.Message.ToUpperInvariant());
                        error_message_container.InnerHtml = Server.HtmlEncode(exc.StackTrace);
                    }
                }
                else
                {
                    lblErrorMsg.Text = "An unexpected error has occured. Please review logs for more details";
                }
            }
        }
    }
}
