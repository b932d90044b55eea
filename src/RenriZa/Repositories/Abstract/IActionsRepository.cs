/*
 * Contract for carrying out user actions on entities and for related lookups. Most members take
 * the caller's user context, the action's unique name and the target entity ID, plus an answer in
 * the type that action collects, from text, numbers and dates to selections and composite title
 * and description values. A few return data instead: action details, an entity's path, a file to
 * download, a method's display result, browse data, and search results with a total count.
 */
using System;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;

namespace RenriZa.Repositories.Abstract
{
    public interface IActionsRepository
    {
        /// <summary>
        /// The answer arrives as text; the typed overloads below carry ints, bools, decimals, dates
        /// and time spans.
        /// </summary>
        void ProcessTextAction(AbstractUserContext context, string actionUniqueName, string entityID, string answer);
        /// <summary>
        /// Looked up by the action's unique ID rather than its unique name.
        /// </summary>
        BaseActionType GetActionInfo(AbstractUserContext context, string actionUniqueId);
        string GetPathOfEntity(AbstractUserContext context, string entityId);
        /// <summary>
        /// Returns the file the action produces for download.
        /// </summary>
        FileData ProcessDownloadFileAction(AbstractUserContext context, string actionUniqueName, string entityId);
        void PickFolder(AbstractUserContext context, string actionUniqueName, string entityId, string folderId);
        void ProcessTitleAndDescriptionAction(AbstractUserContext userContext, string actionUniqueName, string entityId,
            TitleAndDescription titleAndDescription);
        void ProcessTitleDescriptionAndFileAction(AbstractUserContext userContext, string actionUniqueName, string entityId,
            TitleDescriptionAndFile titleDescriptionAndFile);
        void ProcessIntAction(AbstractUserContext userContext, string actionUniqueName, string entityId, int answer);
        void ProcessBoolAction(AbstractUserContext userContext, string actionUniqueName, string entityId, bool answer);
        void ProcessDecimalAction(AbstractUserContext userContext, string actionUniqueName, string entityId, decimal answer);
        /// <summary>
        /// A null answer can be passed here, unlike ProcessDecimalAction.
        /// </summary>
        void ProcessNullableDecimalAction(AbstractUserContext userContext, string actionUniqueName, string entityId, decimal? answer);
        void ProcessDateTimeAction(AbstractUserContext userContext, string actionUniqueName, string entityId, DateTime answer);
        void ProcessTimeSpanAction(AbstractUserContext userContext, string actionUniqueName, string entityId, TimeSpan answer);
        /// <summary>
        /// Returns the display text produced by running the action.
        /// </summary>
        string ProcessDisplayMethodReturnAction(AbstractUserContext userContext, string actionUniqueName,
            string entityId);
        void ProcessRejectAction(AbstractUserContext userContext, string actionUniqueName, string entityId, string rejectNotes);
        void ProcessApproveAction(AbstractUserContext userContext, string actionUniqueName, string entityId, string acceptNotes);
        /// <summary>
        /// Takes one selected ID, while ProcessMakeMultiSelectionAction takes an array of values.
        /// </summary>
        void ProcessMakeSelectionAction(AbstractUserContext userContext, string actionUniqueName, string entityId, string idOfSelection);
        void ProcessMakeMultiSelectionAction(AbstractUserContext userContext, string actionUniqueName, string entityId, string[] selectedValues);
        void ProcessEditListAction(AbstractUserContext userContext, string actionUniqueName, string entityId, string[] strings);
        void ProcessConfirmAction(AbstractUserContext userContext, string actionUniqueName, string entityId);
        void DeleteEntityAction(AbstractUserContext userContext, string actionUniqueName, string entityId);
        /// <summary>
        /// Returns the data for browsing entities within the action.
        /// </summary>
        ResultData GetEntityBrowseData(AbstractUserContext userContext, string actionUniqueName, string entityId);
        void PickEntity(AbstractUserContext userContext, string actionUniqueName, string entityId, string selectedEntityId);
        /// <summary>
        /// Returns matching entity headers and sets the total through the out parameter.
        /// </summary>
        EntityHeaderData[] DoSearch(AbstractUserContext context, string textToSearch, out int totalItemsFound);
        void ProcessMakeSelectionSearchAction(AbstractUserContext userContext, String actionUniqueName, String entityId, String value);
    }
}
