/*
 * Asks the user to confirm, then deletes one entity. The dialog shows a fixed Yes/No question with
 * the entity ID, and only acceptance sends the delete request to the actions repository.
 */
using RenriZa.Actions.UI.Concrete;
using DecisionsFramework.ServiceLayer.Actions.Common;
using RenriZa.Actions.Handlers.Abstract;
using RenriZa.Repositories;


namespace RenriZa.Actions.Handlers.Concrete
{
    public class DeleteEntityActionHandler : BasicGetDataActionHandler<DeleteEntityAction, DeleteEntityActionDialogUserControl>
    {
        protected override void BeforeShowDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, DeleteEntityActionDialogUserControl dialog, DeleteEntityAction action)
        {
            // For an entity ID of 42 the label reads "Entity ID  : 42", keeping the two spaces
            // from the format string.
            string label = string.Format("Entity ID  : {0}", _entityId);

            dialog.SetupDialog("Delete this entity?", label, "Yes", "No");
        }

        protected override void AfterAcceptDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, DeleteEntityActionDialogUserControl dialog, DeleteEntityAction action)
        {
            // The action's unique name tells the repository which delete action to run on that
            // entity.
            RepositoryFactory.GetInstance().ActionsRepository().DeleteEntityAction(this._userContext, this._entityAction.ActionUniqueName, this._entityId);
        }
    }
}
