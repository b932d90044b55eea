/*
 * Asks for a date and time value prefilled with the action's current answer. The accepted value
 * goes to ProcessDateTimeAction with the action's unique name and the entity ID.
 */
using RenriZa.Actions.UI.Concrete;
using DecisionsFramework.ServiceLayer.Actions.Common;
using RenriZa.Actions.Handlers.Abstract;
using RenriZa.Repositories;
using DecisionsFramework.ServiceLayer.Utilities;


namespace RenriZa.Actions.Handlers.Concrete
{
    public class GetDateTimeActionHandler : BasicGetDataActionHandler<GetDateTimeAction, GetDateTimeActionDialogUserControl>
    {
        protected override void BeforeShowDialog(AbstractUserContext userContext, string entityID, GetDateTimeActionDialogUserControl dialog, GetDateTimeAction action)
        {
            dialog.SetupDialog(action.Title, action.Label, action.CurrentAnswer);
        }

        protected override void AfterAcceptDialog(AbstractUserContext userContext, string entityID, GetDateTimeActionDialogUserControl dialog, GetDateTimeAction action)
        {
            // The context, the action name and the entity ID come from this method's parameters,
            // not from the base-class fields.
            RepositoryFactory.GetInstance().ActionsRepository().ProcessDateTimeAction(userContext, action.ActionUniqueName, entityID, dialog.GetAnswer());
        }
    }
}
