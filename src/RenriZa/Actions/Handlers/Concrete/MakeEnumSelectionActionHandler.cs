/*
 * Lets the user choose among the action's enum choices by using the string-selection dialog. The
 * dialog is set up with the title, the label, the process button text, the selection type, the
 * choices and the current selection. The id of the chosen item goes to ProcessMakeSelectionAction.
 */
using RenriZa.Actions.UI.Concrete;
using DecisionsFramework.ServiceLayer.Actions.Common;
using RenriZa.Actions.Handlers.Abstract;
using RenriZa.Repositories;


namespace RenriZa.Actions.Handlers.Concrete
{
    public class MakeEnumSelectionActionHandler : BasicGetDataActionHandler<MakeEnumSelectionAction,MakeStringSelectionActionDialogUserControl>
    {
        protected override void BeforeShowDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, MakeStringSelectionActionDialogUserControl dialog, MakeEnumSelectionAction action)
        {
            dialog.SetupDialog(_entityAction.Title, _entityAction.Label, _entityAction.ProcessButtonText, _entityAction.SelectionType, _entityAction.Choices, _entityAction.CurrentSelection);
        }

        protected override void AfterAcceptDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, MakeStringSelectionActionDialogUserControl dialog, MakeEnumSelectionAction action)
        {
            // The selection is sent as GetIdOfSelection returns it, together with the action's
            // unique name and the entity ID taken from the base-class fields.
            RepositoryFactory.GetInstance().ActionsRepository().ProcessMakeSelectionAction(this._userContext, _entityAction.ActionUniqueName, _entityId, dialog.GetIdOfSelection());
        }
    }
}
