/*
 * Offers a file for download. BeforeShowDialog sets up the dialog and subscribes to its download
 * click. The click handler fetches the file from the actions repository and streams its bytes as
 * the whole HTTP response.
 */
using System;
using RenriZa.Actions.UI.Concrete;
using DecisionsFramework.ServiceLayer.Actions.Common;
using RenriZa.Actions.Handlers.Abstract;
using RenriZa.Repositories;
using DecisionsFramework.Data.DataTypes;
using System.Web;
using DecisionsFramework;


namespace RenriZa.Actions.Handlers.Concrete
{
    public class DownloadFileActionHandler : ShowInformationDataActionHandler<DownloadFileAction, DownloadFileActionDialogUserControl>
    {
        private static Log log = new Log("DownloadFileActionHandler");
        protected override void BeforeShowDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, DownloadFileActionDialogUserControl dialog, DownloadFileAction action)
        {
            dialog.SetupDialog("Download File", string.Empty);
            // The handler has to be attached before the dialog is shown, or a click would have
            // nothing to run.
            dialog.OnDownloadFileClick += new EventHandler(dialog_OnDownloadFileClick);
        }

        void dialog_OnDownloadFileClick(object sender, EventArgs e)
        {
            FileData fileData = RepositoryFactory.GetInstance().ActionsRepository().ProcessDownloadFileAction(this._userContext, this._entityAction.ActionUniqueName, this._entityId);

            HttpResponse response = HttpContext.Current.Response;
            response.Clear();
            response.ContentType = "application/octet-stream";
            // The octet-stream type marks the bytes as generic binary data, and the file name is
            // put inside quotes in the header.
            response.AddHeader("content-disposition", string.Format("inline; filename=\"{0}\"", fileData.FileName));
            // The length is the byte count of the contents, so a 2048-byte file sends 2048.
            response.AddHeader("Content-length", fileData.Contents.Length.ToString());
            response.OutputStream.Write(fileData.Contents, 0, fileData.Contents.Length);
            // End stops further page processing, so no page markup is added after the file bytes.
            response.End();
        }
    }
}
