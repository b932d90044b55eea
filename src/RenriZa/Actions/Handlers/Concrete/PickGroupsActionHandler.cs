/*
 * Lets the user pick groups for a SelectGroupsAction. BeforeShowDialog fills the dialog with the
 * action's Groups. On accept, the groups read back from the dialog are sent through the common
 * action service together with the action's unique name and the entity id.
 */
using System.Web;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.PlatformStateService;
using DecisionsFramework.ServiceLayer.Utilities;
using RenriZa.Actions.Handlers.Abstract;
using RenriZa.Actions.UI.Concrete;

namespace RenriZa.Actions.Handlers.Concrete
{
    public class PickGroupsActionHandler : BasicGetDataActionHandler<SelectGroupsAction, PickGroupsActionDialogUserControl>
    {
        /// <summary>
        /// Each handler instance creates its own service client when it is constructed.
        /// </summary>
        private CommonActionServiceClient _actionServiceClient = new CommonActionServiceClient();

        protected override void BeforeShowDialog(AbstractUserContext userContext, string entityID, PickGroupsActionDialogUserControl dialog, SelectGroupsAction action)
        {
            dialog.SetupDialog(action.Groups);
        }

        protected override void AfterAcceptDialog(AbstractUserContext userContext, string entityID, PickGroupsActionDialogUserControl dialog, SelectGroupsAction action)
        {
            _actionServiceClient.PickGroups(_userContext, _entityAction.ActionUniqueName, _entityId, dialog.GetGroups());
        }
    }
}
