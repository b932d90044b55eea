/*
 * Shows the action's message in a confirm dialog for a SimpleAction. When the user accepts,
 * ProcessSimpleAction runs on a new common action service client with the action's unique name and
 * the entity id.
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
    public class SimpleActionHandler : BasicGetDataActionHandler<SimpleAction, SimpleActionDialogUserControl>
    {
        protected override void BeforeShowDialog(AbstractUserContext userContext, string entityID, SimpleActionDialogUserControl dialog, SimpleAction action)
        {
            dialog.SetupDialog(action.Message);
        }

        protected override void AfterAcceptDialog(AbstractUserContext userContext, string entityID, SimpleActionDialogUserControl dialog, SimpleAction action)
        {
            // A fresh client is created on each accept; none is kept as a field.
            CommonActionServiceClient serviceClient = new CommonActionServiceClient();
            serviceClient.ProcessSimpleAction(_userContext, _entityAction.ActionUniqueName, _entityId);
        }
    }
}
