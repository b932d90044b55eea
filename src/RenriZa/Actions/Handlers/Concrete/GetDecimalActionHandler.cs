/*
 * Asks for a decimal value. SetupDialog shows the action's title and label with its current
 * answer. AfterAcceptDialog forwards the dialog's answer to ProcessDecimalAction, keyed by the
 * action's unique name and the entity ID.
 */
using RenriZa.Actions.UI.Concrete;
using DecisionsFramework.ServiceLayer.Actions.Common;
using RenriZa.Actions.Handlers.Abstract;
using RenriZa.Repositories;
using DecisionsFramework.ServiceLayer.Utilities;


namespace RenriZa.Actions.Handlers.Concrete
{
    public class GetDecimalActionHandler : BasicGetDataActionHandler<GetDecimalAction, GetDecimalActionDialogUserControl>
    {
        protected override void BeforeShowDialog(AbstractUserContext userContext, string entityID, GetDecimalActionDialogUserControl dialog, GetDecimalAction action)
        {
            dialog.SetupDialog(action.Title, action.Label, action.CurrentAnswer);
        }

        protected override void AfterAcceptDialog(AbstractUserContext userContext, string entityID, GetDecimalActionDialogUserControl dialog, GetDecimalAction action)
        {
            // No checking happens here, so the dialog's answer is passed on as it is.
            RepositoryFactory.GetInstance().ActionsRepository().ProcessDecimalAction(userContext, action.ActionUniqueName, entityID, dialog.GetAnswer());
        }
    }
}
