/*
 * Runs a string-selection dialog for an AbstractMakeSelectionActionOfstring action.
 * BeforeShowDialog passes the action's title, label, button text, selection type, choices and
 * current selection to the dialog. On accept, AfterAcceptDialog sends the action's unique name,
 * the entity id and the dialog's selected id to the actions repository's
 * ProcessMakeSelectionAction.
 */
using System.Web;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using RenriZa.Actions.Handlers.Abstract;
using RenriZa.Actions.UI.Concrete;

namespace RenriZa.Actions.Handlers.Concrete
{
    public class MakeObjectSelectionActionHandler : BasicGetDataActionHandler<AbstractMakeSelectionActionOfstring, MakeStringSelectionActionDialogUserControl>
    {
        protected override void BeforeShowDialog(AbstractUserContext userContext, string entityID, MakeStringSelectionActionDialogUserControl dialog, AbstractMakeSelectionActionOfstring action)
        {
            // Reads the _entityAction field instead of the action parameter; the base passes that
            // same field in, so both hold the same object.
            dialog.SetupDialog(
                _entityAction.Title,
                _entityAction.Label,
                _entityAction.ProcessButtonText,
                _entityAction.SelectionType,
                _entityAction.Choices,
                _entityAction.CurrentSelection);
        }

        protected override void AfterAcceptDialog(AbstractUserContext userContext, string entityID, MakeStringSelectionActionDialogUserControl dialog, AbstractMakeSelectionActionOfstring action)
        {
            Repositories.RepositoryFactory.GetInstance().ActionsRepository().ProcessMakeSelectionAction(_userContext, _entityAction.ActionUniqueName, _entityId, dialog.GetIdOfSelection());
        }
    }
}
