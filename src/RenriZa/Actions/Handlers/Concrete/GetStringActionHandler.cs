/*
 * Asks for a text value. Besides the title, label and current answer, the dialog receives the
 * action's TextType. The accepted text goes to ProcessTextAction with the action's unique name and
 * the entity ID.
 */
using RenriZa.Actions.UI.Concrete;
using DecisionsFramework.ServiceLayer.Actions.Common;
using RenriZa.Actions.Handlers.Abstract;
using RenriZa.Repositories;
using DecisionsFramework.ServiceLayer.Utilities;


namespace RenriZa.Actions.Handlers.Concrete
{
    public class GetStringActionHandler : BasicGetDataActionHandler<GetStringAction, GetStringActionDialogUserControl>
    {
        protected override void BeforeShowDialog(AbstractUserContext userContext, string entityID, GetStringActionDialogUserControl dialog, GetStringAction action)
        {
            dialog.SetupDialog(action.Title, action.Label, action.CurrentAnswer, action.TextType);
        }

        protected override void AfterAcceptDialog(AbstractUserContext userContext, string entityID, GetStringActionDialogUserControl dialog, GetStringAction action)
        {
            // The string from GetAnswer is sent unchanged, and the context and the entity ID are
            // taken from the method parameters.
            RepositoryFactory.GetInstance().ActionsRepository().ProcessTextAction(userContext, action.ActionUniqueName, entityID, dialog.GetAnswer());
        }
    }
}
