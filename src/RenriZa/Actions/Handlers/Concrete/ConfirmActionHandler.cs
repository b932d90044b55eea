/*
 * Handles an action that only needs a yes/no answer. The dialog gets the action's title, label and
 * the confirm and non-confirm button captions. Only acceptance reaches the repository, as a
 * confirmation for the entity. No cancel hook is overridden here, so declining triggers no
 * repository call from this class.
 */
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Actions.Common;
using RenriZa.Repositories;
using DecisionsFramework.ServiceLayer.Actions;
using RenriZa.Actions.UI.Concrete;
using RenriZa.Actions.Handlers.Abstract;

namespace RenriZa.Actions.Handlers.Concrete
{
    public class ConfirmActionHandler : BasicGetDataActionHandler<ConfirmAction, ConfirmActionDialogUserControl>
    {
        protected override void BeforeShowDialog(AbstractUserContext userContext, string entityID, ConfirmActionDialogUserControl dialog, ConfirmAction action)
        {
            dialog.SetupDialog(_entityAction.Title, _entityAction.Label, _entityAction.ConfirmButtonLabel, _entityAction.NonConfirmButtonLabel);
        }
        protected override void AfterAcceptDialog(AbstractUserContext userContext, string entityID, ConfirmActionDialogUserControl dialog, ConfirmAction action)
        {
            // No notes or other dialog input are sent; the action name and entity id identify what
            // is confirmed.
            RepositoryFactory.GetInstance().ActionsRepository().ProcessConfirmAction(_userContext, _entityAction.ActionUniqueName, _entityId);
        }
    }
}
