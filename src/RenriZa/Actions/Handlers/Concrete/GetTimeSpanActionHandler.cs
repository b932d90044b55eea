/*
 * Asks for a time span. The dialog is prefilled from the action's title, label and current answer,
 * and the accepted span goes to ProcessTimeSpanAction under the action's unique name and the
 * entity ID.
 */
using RenriZa.Actions.UI.Concrete;
using DecisionsFramework.ServiceLayer.Actions.Common;
using RenriZa.Actions.Handlers.Abstract;
using RenriZa.Repositories;
using DecisionsFramework.ServiceLayer.Utilities;


namespace RenriZa.Actions.Handlers.Concrete
{
    public class GetTimeSpanActionHandler : BasicGetDataActionHandler<GetTimeSpanAction, GetTimeSpanActionDialogUserControl>
    {
        protected override void BeforeShowDialog(AbstractUserContext userContext, string entityID, GetTimeSpanActionDialogUserControl dialog, GetTimeSpanAction action)
        {
            dialog.SetupDialog(action.Title, action.Label, action.CurrentAnswer);
        }

        protected override void AfterAcceptDialog(AbstractUserContext userContext, string entityID, GetTimeSpanActionDialogUserControl dialog, GetTimeSpanAction action)
        {
            // The answer is forwarded without checking, and the context and the entity ID come
            // from the method parameters.
            RepositoryFactory.GetInstance().ActionsRepository().ProcessTimeSpanAction(userContext, action.ActionUniqueName, entityID, dialog.GetAnswer());
        }
    }
}
