/*
 * Wraps two framework service clients behind IActionsRepository. Most members pass the user
 * context, action unique name, entity id and the typed answer unchanged to
 * CommonActionServiceClient. Folder lookups go through FolderServiceClient. Both clients are
 * created once per repository instance in the constructor and reused for every call.
 * GetPathOfEntity builds a page link by walking an entity's folder chain upward, and asks the
 * folders repository from RepositoryFactory whether the id names a folder. PickEntity and DoSearch
 * combine folder lookups with action calls or trim results before returning them.
 */
using System;
using System.Linq;
using DecisionsFramework;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Utilities;
using RenriZa.Repositories.Abstract;

namespace RenriZa.Repositories.Concrete
{
    public class ActionsRepository : IActionsRepository
    {
        private static Log log = new Log("ActionsRepository");

        /// <summary>
        /// Created in the constructor and shared by every call on this instance; path building,
        /// entity picking and search all read folder data through it.
        /// </summary>
        private readonly FolderServiceClient _folderServiceClient;
        /// <summary>
        /// Target of every action-processing call; the methods below pass their arguments straight
        /// through without checks.
        /// </summary>
        private readonly CommonActionServiceClient _actionServiceClient;

        public ActionsRepository()
        {
            _folderServiceClient = new FolderServiceClient();
            _actionServiceClient = new CommonActionServiceClient();
        }

        /// <summary>
        /// Looks up the action by its unique name and returns whatever the folder service gives
        /// back.
        /// </summary>
        public BaseActionType GetActionInfo(AbstractUserContext context, string actionUniqueId)
        {

            return _folderServiceClient.GetActionByUniqueName(context, actionUniqueId);

        }
        /// <summary>
        /// Builds a relative page link. A folder id yields Folder.aspx with the folder's own path;
        /// any other entity yields Item.aspx with the path of the folder that holds it. Example: an
        /// item in folder Reports under root Root, whose FolderID is empty, gives
        /// Item.aspx?foldersPath=Root/Reports&amp;entityId=&lt;id&gt;.
        /// </summary>
        public string GetPathOfEntity(AbstractUserContext context, string entityId)
        {

            var entity = _folderServiceClient.GetEntityByID(context, entityId);
            // An id the folder service cannot find returns the Folders.aspx link here, before
            // IsTheEntityIsFolder is reached, since that method throws for unknown ids.
            if (entity == null)
                return "Folders.aspx";

            // Setting entity to null marks the folder case: the walk then starts at the folder
            // itself, and the Folder.aspx link is chosen at the end.
            if (RepositoryFactory.GetInstance().FoldersRepository().IsTheEntityIsFolder(context, entityId))
                entity = null;

            // For an item the walk starts at its containing folder, so the item's own name never
            // enters the path.
            string pathEntityId = entity == null ? entityId : entity.FolderID;
            string path = "";

            // Each step prepends one name plus a slash and moves to the parent; the loop ends when
            // FolderID is null or empty, i.e. at a root. Each id on the chain is expected to
            // resolve to an entity. The trailing slash left by the first prepend is trimmed
            // afterwards, so Root/Reports/ becomes Root/Reports.
            while (!String.IsNullOrEmpty(pathEntityId))
            {
                EntityHeaderData tmp_entity = _folderServiceClient.GetEntityByID(context, pathEntityId);
                path = tmp_entity.EntityName + "/" + path;
                pathEntityId = tmp_entity.FolderID;
            }

            //General reformating
            path = path.TrimEnd('/');
            //Catch, if the input entity is a folder
            if (entity == null)
                return String.Format("Folder.aspx?foldersPath={0}", path);
            //Otherwise it's a Item!
            return string.Format("Item.aspx?foldersPath={1}&entityId={0}", entityId, path);
        }



        /// <summary>
        /// Like the other Process* methods below, forwards its arguments unchanged to the action
        /// service and adds no validation or error handling of its own.
        /// </summary>
        public void ProcessTextAction(AbstractUserContext context, string actionUniqueName,
            string entityID, string answer)
        {
            _actionServiceClient.ProcessTextAction(context, actionUniqueName, entityID, answer);
        }

        /// <summary>
        /// Returns the file produced by the download action exactly as the action service gives it.
        /// </summary>
        public FileData ProcessDownloadFileAction(AbstractUserContext context, string actionUniqueName, string entityId)
        {
            return _actionServiceClient.ProcessDownloadFileAction(context, actionUniqueName, entityId);
        }

        public void PickFolder(AbstractUserContext context, string actionUniqueName, string entityId, string folderId)
        {
            _actionServiceClient.PickFolder(context, actionUniqueName, entityId, folderId);
        }

        public void ProcessTitleAndDescriptionAction(AbstractUserContext userContext, string actionUniqueName, string entityId, TitleAndDescription titleAndDescription)
        {
            _actionServiceClient.ProcessTitleAndDescriptionAction(userContext, actionUniqueName, entityId, titleAndDescription);
        }

        public void ProcessTitleDescriptionAndFileAction(AbstractUserContext userContext, string actionUniqueName, string entityId, TitleDescriptionAndFile titleDescriptionAndFile)
        {
            _actionServiceClient.ProcessTitleDescriptionAndFileAction(userContext, actionUniqueName, entityId, titleDescriptionAndFile);
        }

        public void ProcessIntAction(AbstractUserContext userContext, string actionUniqueName, string entityId, int answer)
        {
            _actionServiceClient.ProcessIntAction(userContext, actionUniqueName, entityId, answer);
        }

        public void ProcessBoolAction(AbstractUserContext userContext, string actionUniqueName, string entityId, bool answer)
        {
            _actionServiceClient.ProcessBoolAction(userContext, actionUniqueName, entityId, answer);
        }

        public void ProcessDecimalAction(AbstractUserContext userContext, string actionUniqueName, string entityId, decimal answer)
        {
            _actionServiceClient.ProcessDecimalAction(userContext, actionUniqueName, entityId, answer);
        }

        public void ProcessNullableDecimalAction(AbstractUserContext userContext, string actionUniqueName, string entityId, decimal? answer)
        {
            _actionServiceClient.ProcessNullableDecimalAction(userContext, actionUniqueName, entityId, answer);
        }

        public void ProcessDateTimeAction(AbstractUserContext userContext, string actionUniqueName, string entityId, DateTime answer)
        {
            _actionServiceClient.ProcessDateTimeAction(userContext, actionUniqueName, entityId, answer);
        }

        public void ProcessTimeSpanAction(AbstractUserContext userContext, string actionUniqueName, string entityId, TimeSpan answer)
        {
            // Forwards to the service's ProcessTimespanAction, whose name differs from this
            // method's only in casing.
            _actionServiceClient.ProcessTimespanAction(userContext, actionUniqueName, entityId, answer);
        }

        /// <summary>
        /// Returns the string produced by the display-method action.
        /// </summary>
        public string ProcessDisplayMethodReturnAction(AbstractUserContext userContext, string actionUniqueName, string entityId)
        {
            return _actionServiceClient.ProcessDisplayMethodReturnAction(userContext, actionUniqueName, entityId);
        }

        public void ProcessRejectAction(AbstractUserContext userContext, string actionUniqueName, string entityId, string rejectNotes)
        {
            _actionServiceClient.ProcessRejectAction(userContext, actionUniqueName, entityId, rejectNotes);
        }

        public void ProcessApproveAction(AbstractUserContext userContext, string actionUniqueName, string entityId, string acceptNotes)
        {
            _actionServiceClient.ProcessApproveAction(userContext, actionUniqueName, entityId, acceptNotes);
        }

        public void ProcessMakeSelectionAction(AbstractUserContext userContext, string actionUniqueName, string entityId, string idOfSelection)
        {
            _actionServiceClient.ProcessMakeSelectionAction(userContext, actionUniqueName, entityId, idOfSelection);
        }

        /// <summary>
        /// The selection array is forwarded as given; an empty or null array reaches the service
        /// unchanged.
        /// </summary>
        public void ProcessMakeMultiSelectionAction(AbstractUserContext userContext, string actionUniqueName, string entityId, string[] selectedValues)
        {
            _actionServiceClient.ProcessMakeMultiSelectionAction(userContext, actionUniqueName, entityId, selectedValues);
        }

        public void ProcessEditListAction(AbstractUserContext userContext, string actionUniqueName, string entityId, string[] strings)
        {
            _actionServiceClient.ProcessEditListAction(userContext, actionUniqueName, entityId, strings);
        }


        public void ProcessConfirmAction(AbstractUserContext userContext, string actionUniqueName, string entityId)
        {
            _actionServiceClient.ProcessConfirmAction(userContext, actionUniqueName, entityId);
        }

        public void DeleteEntityAction(AbstractUserContext userContext, string actionUniqueName, string entityId)
        {
            _actionServiceClient.DeleteEntityAction(userContext, actionUniqueName, entityId);
        }



        public ResultData GetEntityBrowseData(AbstractUserContext userContext, string actionUniqueName, string entityId)
        {
            return _actionServiceClient.GetEntityBrowseData(userContext, actionUniqueName, entityId);
        }

        /// <summary>
        /// Turns the selected entity id into a FolderEntityData carrying that entity's id, name and
        /// type name, then hands it to the action service. The selected id must resolve, since its
        /// fields are read directly.
        /// </summary>
        public void PickEntity(AbstractUserContext userContext, string actionUniqueName, string entityId, string selectedEntityID)
        {
            FolderEntityData pickEntityData = new FolderEntityData();
            var selectedEntity = _folderServiceClient.GetEntityByID(userContext, selectedEntityID);
            pickEntityData.PickEntityID = selectedEntity.Id;
            pickEntityData.PickEntityName = selectedEntity.EntityName;
            pickEntityData.PickEntityType = selectedEntity.TypeName;

            _actionServiceClient.PickEntity(userContext, actionUniqueName, entityId, pickEntityData);
        }

        /// <summary>
        /// Searches for every entity matching the text, sorts by EntityName and returns only the
        /// first page; totalItemsFound counts all matches before paging. Example: 12 matches set
        /// totalItemsFound to 12 and return the 5 alphabetically first.
        /// </summary>
        public EntityHeaderData[] DoSearch(AbstractUserContext context, string textToSearch, out int totalItemsFound)
        {
            // Page and size are fixed, so the skip is (1 - 1) * 5 = 0 and at most five results
            // come back.
            int page = 1;
            int numberPerPage = 5;

            
            // The positional flags and nulls are fixed values; only textToSearch varies between
            // calls.
            EntityHeaderData[] entities = _folderServiceClient.SearchEntities(context, textToSearch, null,
                true, false, null, null, false, false, null, null, null, null, null);
                
            totalItemsFound = entities.Length;
            return entities
                .OrderBy(f => f.EntityName)
                .Skip((page - 1) * numberPerPage)
                .Take(numberPerPage).ToArray();
        }


        public void ProcessMakeSelectionSearchAction(AbstractUserContext userContext, string actionUniqueName, string entityId, string value)
        {
            _actionServiceClient.ProcessMakeSelectionSearchAction(userContext, actionUniqueName, entityId, value);
        }
    }
}
