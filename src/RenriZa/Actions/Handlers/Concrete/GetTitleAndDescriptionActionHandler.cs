/*
 * Asks for a title and a description. BeforeShowDialog prefills the dialog from the action's
 * current answer, and AfterAcceptDialog sends the dialog's result to
 * ProcessTitleAndDescriptionAction.
 */
using RenriZa.Actions.UI.Concrete;
using DecisionsFramework.ServiceLayer.Actions.Common;
using RenriZa.Repositories;
using RenriZa.Actions.Handlers.Abstract;


namespace RenriZa.Actions.Handlers.Concrete
{
    public class GetTitleAndDescriptionActionHandler : BasicGetDataActionHandler<GetTitleAndDescriptionAction, GetTitleAndDescriptionActionDialogUserControl>
    {   
        protected override void BeforeShowDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, GetTitleAndDescriptionActionDialogUserControl dialog, GetTitleAndDescriptionAction action)
        {
            // When CurrentAnswer is not null, the checks below write empty strings into that same
            // object, so the action's stored answer changes too.
            TitleAndDescription titleAndDescription = _entityAction.CurrentAnswer;

            // A missing answer becomes a new object, so the dialog always gets Title and
            // Description strings that are not null. For example, a null Title shows as an empty
            // string.
            if (titleAndDescription == null)
            {
                titleAndDescription = new TitleAndDescription();
            }

            if (titleAndDescription.Title == null)
            {
                titleAndDescription.Title = "";
            }

            if (titleAndDescription.Description == null)
            {
                titleAndDescription.Description = "";
            }

            dialog.SetupDialog(_entityAction.Title, _entityAction.Label, titleAndDescription);
        }

        protected override void AfterAcceptDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, GetTitleAndDescriptionActionDialogUserControl dialog, GetTitleAndDescriptionAction action)
        {
            // This method uses the base-class fields for the context and the entity ID rather than
            // the method parameters.
            RepositoryFactory.GetInstance().ActionsRepository().ProcessTitleAndDescriptionAction(this._userContext, _entityAction.ActionUniqueName, _entityId, dialog.GetTitleAndDescription());
        }
    }
}
