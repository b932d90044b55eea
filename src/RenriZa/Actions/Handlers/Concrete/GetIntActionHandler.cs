/*
 * Asks for an integer value. The dialog opens with the action's title, label and current answer,
 * and on acceptance ProcessIntAction receives the dialog's answer for this action and entity.
 */
using RenriZa.Actions.UI.Concrete;
using DecisionsFramework.ServiceLayer.Actions.Common;
using RenriZa.Actions.Handlers.Abstract;
using RenriZa.Repositories;
using DecisionsFramework.ServiceLayer.Utilities;


namespace RenriZa.Actions.Handlers.Concrete
{
    public class GetIntActionHandler : BasicGetDataActionHandler<GetIntAction, GetIntActionDialogUserControl>
    {
        protected override void BeforeShowDialog(AbstractUserContext userContext, string entityID, GetIntActionDialogUserControl dialog, GetIntAction action)
        {
            dialog.SetupDialog(action.Title, action.Label, action.CurrentAnswer);
        }

        protected override void AfterAcceptDialog(AbstractUserContext userContext, string entityID, GetIntActionDialogUserControl dialog, GetIntAction action)
        {
            // The answer is read from the dialog and passed on without any checking, using the
            // parameters rather than the base-class fields.
            RepositoryFactory.GetInstance().ActionsRepository().ProcessIntAction(userContext, action.ActionUniqueName, entityID, dialog.GetAnswer());
        }
    }
}
