/*
 * Asks for a title, a description and a file. The dialog is prefilled with only the title and
 * description from the current answer. On acceptance, the result of GetTitleDescriptionAndFile
 * goes to ProcessTitleDescriptionAndFileAction.
 */
using RenriZa.Actions.UI.Concrete;
using DecisionsFramework.ServiceLayer.Actions.Common;
using RenriZa.Repositories;
using RenriZa.Actions.Handlers.Abstract;

namespace RenriZa.Actions.Handlers.Concrete
{
    public class GetTitleDescriptionAndFileActionHandler : BasicGetDataActionHandler<GetTitleDescriptionAndFileAction, GetTitleDescriptionAndFileActionDialogUserControl>
    {

        protected override void BeforeShowDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, GetTitleDescriptionAndFileActionDialogUserControl dialog, GetTitleDescriptionAndFileAction action)
        {
            // When CurrentAnswer is not null, the checks below set its null fields to empty
            // strings in place, which also changes the action's own answer.
            TitleAndDescription titleAndDescription = this._entityAction.CurrentAnswer;

            // A null answer is replaced by a new object, so the dialog never gets a null Title or
            // Description; each of them is at worst an empty string.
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

        protected override void AfterAcceptDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, GetTitleDescriptionAndFileActionDialogUserControl dialog, GetTitleDescriptionAndFileAction action)
        {
            // The file comes only from the dialog's result, because nothing about a file is
            // prefilled.
            RepositoryFactory.GetInstance().ActionsRepository().ProcessTitleDescriptionAndFileAction(this._userContext, _entityAction.ActionUniqueName, this._entityId, dialog.GetTitleDescriptionAndFile());
        }
    }
}
