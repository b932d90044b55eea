/*
 * Popup page that adds a comment to the page given by the pageId query value. Load sets up a
 * minimal rich-text editor, and when pageId is missing it registers a script telling the parent
 * window to cancel the popup. The create button sends the title and the editor's HTML to the
 * comment service, then closes the popup through the parent's FboxClose.
 */
using System;
using DecisionsFramework.Utilities;
using RenriZa.Code;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Services.Comment;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities.ORMapper;
using System.Web;

namespace RenriZa.Frontend
{
    public class AddComment : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm formComment;
        protected System.Web.UI.WebControls.TextBox txtTitle;
        protected CuteEditor.Editor editContentArea1;
        protected System.Web.UI.WebControls.Button btnClancel;
        protected System.Web.UI.WebControls.Button dtnCreate;

        readonly Log log = new Log(typeof(AddComment));
        protected void Page_Load(object sender, EventArgs e)
        {
            log.LogDebug(null, "getting Page Id From Query String");
            // Registering the cancel script does not stop the page: the logging and editor setup
            // below still run.
            if (string.IsNullOrEmpty(Request.QueryString["pageId"]))
            {
                log.LogDebug(null, "PageId is null");
                Page.ClientScript.RegisterClientScriptBlock(GetType(), "FboxClose", "<script>window.parent.CancleCloseFacebox()</script>");
            }
            log.LogDebug(null, "Page Id for Add Comment '{0}'", Request.QueryString["pageId"]);
            this.editContentArea1.AutoConfigure = CuteEditor.AutoConfigure.Minimal;
            this.editContentArea1.DisableItemList = "save";
        }

        protected void BtnCreateClick(object sender, EventArgs e)
        {
            Comment comment = new Comment();
            comment.CommentName = txtTitle.Text;
            comment.CommentDescription= editContentArea1.Text;


            log.LogDebug(null, "storing new Comment with Name '{0}'", comment.CommentName);
            try
            {
                // pageId is read again from the query string at click time and passed on as it is.
                ServicesHolder.CommentServiceClient.AddComment(UserContextHolder.GetCurrentUserContext(), Request.QueryString["pageId"], comment);
                Page.ClientScript.RegisterClientScriptBlock(GetType(), "CommentUpload", "<script>window.parent.FboxClose()</script>");
            }
            catch (Exception ex)
            {
                // On failure the error is logged, the cancel script is registered and the
                // exception is rethrown, so the request still fails.
                this.log.LogError(ex, "error creating new Comment");
                Page.ClientScript.RegisterClientScriptBlock(GetType(),"FboxClose", "<script>window.parent.CancleCloseFacebox()</script>");

                throw;
            }
          
        }
    }
}
