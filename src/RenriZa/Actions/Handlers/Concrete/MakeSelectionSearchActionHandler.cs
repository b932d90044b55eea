/*
 * Runs a search-based selection dialog for a MakeSelectionSearchAction. BeforeShowDialog gives the
 * dialog the user context, the action and the entity id. On accept, the selected value goes to the
 * actions repository together with the action's unique name and the entity id.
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
    public class MakeSelectionSearchActionHandler : BasicGetDataActionHandler<MakeSelectionSearchAction, MakeSelectionSearchActionDialogUserControl>
    {
        protected override void BeforeShowDialog(AbstractUserContext userContext, string entityID, MakeSelectionSearchActionDialogUserControl dialog, MakeSelectionSearchAction action)
        {
            dialog.SetupDialog(_userContext, _entityAction, _entityId);
        }

        protected override void AfterAcceptDialog(AbstractUserContext userContext, string entityID, MakeSelectionSearchActionDialogUserControl dialog, MakeSelectionSearchAction action)
        {
            // The selection is read during the accept handler, while the posted-back dialog still
            // holds the user's choice.
            string selectedValue = dialog.GetSelectedValue();

            Repositories.RepositoryFactory.GetInstance().ActionsRepository().ProcessMakeSelectionSearchAction(_userContext, _entityAction.ActionUniqueName, _entityId, selectedValue);
        }
    }
}
