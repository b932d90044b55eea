/*
 * Asks for a yes/no value. The dialog is prefilled from the action's title, label and current
 * answer, and the accepted answer goes to ProcessBoolAction.
 */
using RenriZa.Actions.UI.Concrete;
using DecisionsFramework.ServiceLayer.Actions.Common;
using RenriZa.Actions.Handlers.Abstract;
using RenriZa.Repositories;
using DecisionsFramework.ServiceLayer.Utilities;


namespace RenriZa.Actions.Handlers.Concrete
{
    public class GetBoolActionHandler : BasicGetDataActionHandler<GetBoolAction, GetBoolActionDialogUserControl>
    {
        protected override void BeforeShowDialog(AbstractUserContext userContext, string entityID, GetBoolActionDialogUserControl dialog, GetBoolAction action)
        {
            dialog.SetupDialog(action.Title, action.Label, action.CurrentAnswer);
        }

        protected override void AfterAcceptDialog(AbstractUserContext userContext, string entityID, GetBoolActionDialogUserControl dialog, GetBoolAction action)
        {
            // This handler takes the context, the action and the entity ID from the method
            // parameters rather than from the base-class fields that some other handlers use.
            RepositoryFactory.GetInstance().ActionsRepository().ProcessBoolAction(userContext, action.ActionUniqueName, entityID, dialog.GetAnswer());
        }
    }
}
