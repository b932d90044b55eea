/*
 * Popup page that uploads one file, with a description, as a document on the page named by the
 * pageId query value. The save handler derives a title from the file name, checks that a file was
 * chosen, and calls the document service. On success it tells the parent window to close the
 * popup; errors are shown in ErrorLabel instead of being thrown.
 */
using System;
using DecisionsFramework.Utilities;
using RenriZa.Code;
using DecisionsFramework;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;

namespace RenriZa.Frontend
{
    public class FileAdd : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm formpopupnewFile;
        protected System.Web.UI.WebControls.Label ErrorLabel;
        protected System.Web.UI.WebControls.FileUpload FileUpload1;
        protected System.Web.UI.WebControls.TextBox txtDescription;
        protected System.Web.UI.WebControls.Button btnCancel;
        protected System.Web.UI.WebControls.Button btnSave;

        readonly Log log = new Log(typeof(AddComment));

        protected void Page_Load(object sender, EventArgs e)
        {
            log.LogDebug(null, "getting Page Id From Query String");
            if (string.IsNullOrEmpty(Request.QueryString["pageId"]))
            {
                log.LogDebug(null, "PageId is null");
                Page.ClientScript.RegisterClientScriptBlock(GetType(), "FboxClose", "<script>window.parent.CancleCloseFacebox()</script>");
            }
            log.LogDebug(null, "Page Id for Add Document '{0}'", Request.QueryString["pageId"]);
            // Hidden on every load so that an error from an earlier postback does not stay on
            // screen.
            ErrorLabel.Visible = false;
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            TitleDescriptionAndFile document = new TitleDescriptionAndFile();
            FileData uploadedFile = new FileData();
            uploadedFile.Contents = FileUpload1.FileBytes;
            // The title is the file name without its last dot-separated part. For example,
            // "report.final.pdf" gives "report.final", while a name with no dot, such as "readme",
            // is used whole.
            String[] nameParts = FileUpload1.FileName.Split('.'); 
            for (int i = 0; i < nameParts.Length - 1; i++)
            {
                if (i != 0)
                    document.Title = document.Title + ".";
                document.Title = document.Title + nameParts[i];
            }
            if (nameParts.Length == 1)
                document.Title = nameParts[0];
            document.File = uploadedFile;
            uploadedFile.FileName = FileUpload1.FileName;
            document.Description = txtDescription.Text;

            //No selected file
            if (String.IsNullOrEmpty(FileUpload1.FileName) || !FileUpload1.HasFile)
            {
                // Both an empty file name and an upload with no content count as no file, and the
                // service is not called.
                ErrorLabel.Visible = true;
                ErrorLabel.Text = "Error: No file is been selected" ;
            }
            else
            {

                try
                {
                    ServicesHolder.DocumentServiceClient.AddDocument(UserContextHolder.GetCurrentUserContext(), Request.QueryString["pageId"], document);

                    Page.ClientScript.RegisterClientScriptBlock(GetType(), "FileUpload", "<script>window.parent.FboxClose()</script>");
                }
                catch (Exception ex)
                {
                    // Service errors are shown to the user with their message and are not
                    // rethrown, so the popup stays open.
                    ErrorLabel.Visible = true;
                    this.ErrorLabel.Text = "Error: " + ex.Message;
                }
            }
        }
    }
}
