/*
 * Requires the action and elementType query parameters, and ends the request with 404 when either
 * is missing. Otherwise it writes PortalUtil's entity init parameters into the initParams literal.
 * Errors raised later in the page are stored in session, and the user is redirected to Error.aspx.
 */
using System;
using System.Web.UI;
using System.Web;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using RenriZa;

namespace Decisions.Web
{
    public class EntityHandler : System.Web.UI.Page
    {
        protected Literal initParams;
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (Context.Request.QueryString["action"] == null || Context.Request.QueryString["elementType"] == null)
            {
                Context.Response.StatusCode = 404;
                Context.Response.StatusDescription = "Invalid call context.";
                // Response.End stops the request here, so neither the error handler nor the init
                // params are set up for an invalid call.
                Context.Response.End();
            }
            this.Page.Error += new EventHandler(Page_Error);
            
            initParams.Text = PortalUtil.BuildEntityInitParams();
        }

        /// <summary>
        /// Stores the exception under the "exception" session key for the error page. The error is
        /// cleared before the redirect so that ASP.NET's own error page does not take over.
        /// </summary>
        private void Page_Error(object sender, EventArgs e)
        {
            // Get the exception object.
            Exception exc = Server.GetLastError();

            // Handle specific exception.
            Session["exception"] = exc;

            // Clear the error from the server.
            Server.ClearError();

            // Redirect the user to the error page.
            Response.Redirect(Request.ApplicationPath + "/Error.aspx");

        }
    }
}
