/*
 * Asks the user to confirm, then sends the browser to the folder page for the current entity.
 * BeforeShowDialog fills the dialog from the action's title, label and two button labels plus the
 * base-class _actionFrom value. AfterAcceptDialog looks up the entity's path in the actions
 * repository and navigates there.
 */
using System;
using RenriZa.Actions.UI.Concrete;
using DecisionsFramework.ServiceLayer.Actions.Common;
using RenriZa.Repositories;
using RenriZa.Actions.Handlers.Abstract;
using DecisionsFramework.ServiceLayer.Utilities;
using System.Web;

namespace RenriZa.Actions.Handlers.Concrete
{
    public class ConfirmGoToFolderActionHandler : BasicGetDataActionHandler<ConfirmGoToFolderAction, ConfirmGoToFolderActionDialogUserControl>
    {   
        protected override void BeforeShowDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, ConfirmGoToFolderActionDialogUserControl dialog, ConfirmGoToFolderAction action)
        {
            dialog.SetupDialog(_entityAction.Title, _entityAction.Label, _entityAction.ConfirmButtonLabel, _entityAction.NonConfirmButtonLabel,_actionFrom);
        }

        protected override void AfterAcceptDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, ConfirmGoToFolderActionDialogUserControl dialog, ConfirmGoToFolderAction action)
        {
            HttpResponse res = HttpContext.Current.Response;

            // Trim turns a path made only of whitespace into an empty one, so that path also falls
            // into the fallback below.
            string path = RepositoryFactory.GetInstance().ActionsRepository().GetPathOfEntity(this._userContext, this._entityId).Trim();

            if (string.IsNullOrEmpty(path))
            {
                // Redirect with no second argument ends the response, so the script below is
                // written only when the path is not empty.
                res.Redirect("~/IPhone/Folders.aspx");
            }

            // Clear drops any page output already buffered, so only the script reaches the
            // browser.
            res.Clear();
            // JavaScriptStringEncode escapes quote and backslash characters so the path stays
            // inside the single-quoted script literal.
            res.Write(
                string.Format("<script type='text/javascript'>window.location='../IPhone/{0}';</script>", HttpUtility.JavaScriptStringEncode(path))
            );

            res.End();
        }

       

    }
}
