using System.Web;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using RenriZa.Actions.Handlers.Abstract;
using RenriZa.Actions.UI.Concrete;

namespace RenriZa.Actions.Handlers.Concrete
{
    /// <summary>
    /// Runs the string-selection dialog for a MakeStringSelectionAction. The dialog receives the
    /// action's title, label, process button text, selection type, choices and current selection.
    /// On accept, the id of the chosen item is sent to ProcessMakeSelectionAction with the action's
    /// unique name and the entity id.
    /// </summary>
    public class MakeStringSelectionActionHandler : BasicGetDataActionHandler<MakeStringSelectionAction, MakeStringSelectionActionDialogUserControl>
    {
        protected override void BeforeShowDialog(AbstractUserContext userContext, string entityID, MakeStringSelectionActionDialogUserControl dialog, MakeStringSelectionAction action)
        {
            dialog.SetupDialog(
                _entityAction.Title,
                _entityAction.Label,
                _entityAction.ProcessButtonText,
                _entityAction.SelectionType,
                _entityAction.Choices,
                _entityAction.CurrentSelection);
        }

        protected override void AfterAcceptDialog(AbstractUserContext userContext, string entityID, MakeStringSelectionActionDialogUserControl dialog, MakeStringSelectionAction action)
        {
            // Uses the same repository call as the object-selection handler, so both action types
            // are processed the same way.
            Repositories.RepositoryFactory.GetInstance().ActionsRepository().ProcessMakeSelectionAction(_userContext, _entityAction.ActionUniqueName, _entityId, dialog.GetIdOfSelection());
        }
    }
}
