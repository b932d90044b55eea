/*
 * Lets the user edit a list that belongs to the current entity. The dialog is prefilled with the
 * action's title, label and current list. On acceptance, the edited list from GetList goes to the
 * actions repository with the action's unique name and the entity ID.
 */
using RenriZa.Actions.UI.Concrete;
using DecisionsFramework.ServiceLayer.Actions.Common;
using RenriZa.Repositories;
using RenriZa.Actions.Handlers.Abstract;


namespace RenriZa.Actions.Handlers.Concrete
{
    public class EditListActionHandler : BasicGetDataActionHandler<EditListAction, EditListActionDialogUserControl>
    {   
        protected override void BeforeShowDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, EditListActionDialogUserControl dialog, EditListAction action)
        {
            dialog.SetupDialog(_entityAction.Title, _entityAction.Label, _entityAction.CurrentList);
        }

        protected override void AfterAcceptDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, EditListActionDialogUserControl dialog, EditListAction action)
        {
            RepositoryFactory.GetInstance().ActionsRepository().ProcessEditListAction(this._userContext, this._entityAction.ActionUniqueName, this._entityId, dialog.GetList());
        }
    }
}
