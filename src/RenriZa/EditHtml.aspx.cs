/*
 * Edits the HTML text of a GetStringAction in two passes. On the first request, it reads
 * actionUniqueName and entityId from the query string, loads the action, and fills the title,
 * label and editor from it. On postback, it reads those keys back from view state and sends the
 * edited HTML through ProcessTextAction. Then it writes a script that closes the window. A missing
 * or wrong action writes an error heading instead.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RenriZa.Code;
using RenriZa.Editor;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.Folder;

namespace RenriZa
{
    public class EditHtml : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected Label labActionLabel;
        protected CuteEditor.Editor htmlEditor;
        protected Button Button1;

        /// <summary>
        /// The postback branch depends on SetupPage having run on the first request, since only
        /// SetupPage fills the view state it reads.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                SetupPage();
            }
            else
            {
                SendContent();
            }
        }

        private void SetupPage()
        {
            string actionUniqueName = Request.QueryString["actionUniqueName"];
            string entityId = Request.QueryString["entityId"];

            if (string.IsNullOrEmpty(actionUniqueName))
            {
                Response.Write("<h3>Error: Invalid request</h3>");
                Response.Close();
            }
            else
            {
                // Kept in the page's view state because the postback reads these instead of the
                // query string; each editor window keeps its own.
                ViewState["actionUniqueName"] = actionUniqueName;
                // Stored only when present, so SendContent reads null for entityId when none was
                // given.
                if (!string.IsNullOrEmpty(entityId)) ViewState["entityId"] = entityId;

                var currentUserContext = UserContextHolder.GetCurrentUserContext();

                log.LogDebug(null, "creating Common Actions clients");
                var folderServiceClient = new FolderServiceClient();

                log.LogDebug(null, "getting html");
                var getAction = folderServiceClient.GetActionByUniqueName(currentUserContext, actionUniqueName);
                // Only a GetStringAction carries the Title, Label and CurrentAnswer read below.
                // Any other action type counts as invalid.
                if (getAction == null || !(getAction is GetStringAction))
                {
                    Response.Write("<h3>Error: Invalid action unique name</h3>");
                    Response.Close();
                }
                else
                {
                    // Null title, label or current answer become empty strings.
                    this.Page.Title = (getAction as DecisionsFramework.ServiceLayer.Actions.Common.GetStringAction).Title ?? "";
                    labActionLabel.Text = (getAction as DecisionsFramework.ServiceLayer.Actions.Common.GetStringAction).Label ?? "";
                    htmlEditor.Text = (getAction as DecisionsFramework.ServiceLayer.Actions.Common.GetStringAction).CurrentAnswer ?? "";
                    ToolbarHelper.SetupHtmlEditor(htmlEditor);
                }
            }
        }

        private void SendContent()
        {
            string actionUniqueName = (string)ViewState["actionUniqueName"];
            // Null when the first request had no entityId.
            string entityId = (string)ViewState["entityId"];
            
            if (string.IsNullOrEmpty(actionUniqueName))
            {
                Response.Write("<h3>Error: Invalid request</h3>");
                // Response.End stops the request, so nothing is sent to the service.
                Response.End();
            }
            else
            {
                var currentUserContext = UserContextHolder.GetCurrentUserContext();

                log.LogDebug(null, "creating Common Actions clients");
                var commonActionsClient = new CommonActionServiceClient();

                log.LogDebug(null, "sending html");
                // htmlEditor.Text holds the posted editor content here.
                commonActionsClient.ProcessTextAction(currentUserContext, actionUniqueName, entityId, htmlEditor.Text);

                // Closes the editor window once the text has been handed to the service.
                Response.Write("<script language='javascript'> { window.close();}</script>");
            }
        }

        private Log log = new Log(typeof(EditHtml));
    }
}
