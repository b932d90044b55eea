/*
 * Lets the user choose several values. The dialog is set up from the action's title, label,
 * selection type, choices and current selection. On acceptance, the array of selected values is
 * sent to ProcessMakeMultiSelectionAction.
 */
using RenriZa.Actions.UI.Concrete;
using DecisionsFramework.ServiceLayer.Actions.Common;
using RenriZa.Actions.Handlers.Abstract;
using RenriZa.Repositories;



namespace RenriZa.Actions.Handlers.Concrete
{
    public class MakeMultiSelectionActionHandler : BasicGetDataActionHandler<MakeMultiSelectionAction, MakeMultiSelectionActionDialogUserControl>
    {
        protected override void BeforeShowDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, MakeMultiSelectionActionDialogUserControl dialog, MakeMultiSelectionAction action)
        {
            dialog.SetupDialog(_entityAction.Title, _entityAction.Label, _entityAction.SelectionType, _entityAction.Choices, _entityAction.CurrentSelection);
        }

        protected override void AfterAcceptDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, MakeMultiSelectionActionDialogUserControl dialog, MakeMultiSelectionAction action)
        {
            // All selected values are read into one array and sent in a single repository call
            // with the action's unique name and the entity ID.
            string[] selectedValues = dialog.GetSelectedValues();

            RepositoryFactory.GetInstance().ActionsRepository().ProcessMakeMultiSelectionAction(this._userContext, this._entityAction.ActionUniqueName, _entityId, selectedValues);
        }
        
    }
}
