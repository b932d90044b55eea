/*
 * Lets the user pick an entity, with search support. SetupDialog receives this handler so the
 * dialog can call Search. After acceptance, a picked entity that is not empty goes to the
 * repository's PickEntity along with the action's unique name and the current entity ID.
 */
using System;
using RenriZa.Actions.UI.Concrete;
using DecisionsFramework.ServiceLayer.Actions.Common;
using RenriZa.Actions.Handlers.Abstract;
using RenriZa.Repositories;
using DecisionsFramework.ServiceLayer.Services.ServiceResponses.Folders;

namespace RenriZa.Actions.Handlers.Concrete
{
    public class FolderEntityBrowseSearchHandler : BasicGetDataActionHandler<FolderEntityBrowseSearchAction, FolderEntityBrowseSearchActionDialogUserControl>
    {
        protected override void BeforeShowDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, FolderEntityBrowseSearchActionDialogUserControl dialog, FolderEntityBrowseSearchAction action)
        {
            dialog.SetupDialog(_entityAction.Name, this);
        }

        protected override void AfterAcceptDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, FolderEntityBrowseSearchActionDialogUserControl dialog, FolderEntityBrowseSearchAction action)
        {
            String chosenEntity = dialog.GetPickedEntity();

            // When GetPickedEntity returns an empty string, no repository call is made.
            if (chosenEntity.Length > 0)
                RepositoryFactory.GetInstance().ActionsRepository().PickEntity(_userContext, _entityAction.ActionUniqueName, _entityId, chosenEntity);
        }

        public DecisionsFramework.Data.ORMapper.EntityHeaderData[] Search(string text)
        {
            int totalCount;

            // The text is passed to DoSearch as it is. The total count it reports is ignored, and
            // only the headers are returned.
            return RepositoryFactory.GetInstance().ActionsRepository().DoSearch(_userContext, text, out totalCount);
        }
    }
}
