/*
 * Lets the user pick a folder, with search support. The handler passes itself to the dialog so the
 * dialog can call Search. After acceptance, any picked folder is sent through the common action
 * service client.
 */
using System;
using RenriZa.Actions.UI.Concrete;
using DecisionsFramework.ServiceLayer.Actions.Common;
using RenriZa.Actions.Handlers.Abstract;
using RenriZa.Repositories;
using DecisionsFramework.ServiceLayer.Services.ServiceResponses.Folders;


namespace RenriZa.Actions.Handlers.Concrete
{
    public class FolderBrowseSearchActionHandler : BasicGetDataActionHandler<FolderBrowseSearchAction, FolderBrowseSearchActionDialogUserControl>
    {
        /// <summary>
        /// One service client exists per handler instance and is used only when a folder is
        /// accepted.
        /// </summary>
        CommonActionServiceClient _actionServiceClient = new CommonActionServiceClient();
        protected override void BeforeShowDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, FolderBrowseSearchActionDialogUserControl dialog, FolderBrowseSearchAction action)
        {
            dialog.SetupDialog(_entityAction.Name, this);
        }

        protected override void AfterAcceptDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, FolderBrowseSearchActionDialogUserControl dialog, FolderBrowseSearchAction action)
        {
            String chosenFolder = dialog.GetPickedFolder();

            // When the picked folder is an empty string, no service call is made.
            if (chosenFolder.Length > 0)
            {
                // The folder goes to the service with the action's unique name and the current
                // entity ID.
                _actionServiceClient.PickFolderByBehaviorType(_userContext, _entityAction.ActionUniqueName, _entityId, chosenFolder);
            }
        }

        public DecisionsFramework.Data.ORMapper.EntityHeaderData[] Search(string text)
        {
            int totalCount;

            // DoSearch fills totalCount, but that count is discarded and only the matching entity
            // headers are returned to the caller.
            return RepositoryFactory.GetInstance().ActionsRepository().DoSearch(_userContext, text, out totalCount);
        }
    }
}
