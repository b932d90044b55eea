using System.Collections.Generic;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Actions.Common.Editor;
using Decisions.IPhoneWebApp.AppCode.Concrete;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Utilities;

namespace Decisions.IPhoneWebApp.AppCode.Abstract
{
    using Folder = DecisionsFramework.ServiceLayer.Services.Folder.Folder;

    /// <summary>
    /// Folder and search access for the web front end, each call made on behalf of the given user
    /// context.
    /// </summary>
    public interface IFoldersRepository
    {
        /// <summary>
        /// Returns the root folders as trees, with flags for favourites and for folders on
        /// currentPath.
        /// </summary>
        List<FolderWrapper> GetFolderTree(AbstractUserContext context, string currentPath);

        /// <summary>
        /// Recent folders as flat wrappers, each marked if it is also a favourite.
        /// </summary>
        List<FolderWrapper> GetRecentFolders(AbstractUserContext context);

        List<Folder> GetFavoritesFolders(AbstractUserContext context);

        void AddFolderToFavoriteList(AbstractUserContext context, string folderId);

        void RemoveFolderFromFavoriteList(AbstractUserContext context, string folderId);

        // true if entity is folder, false - if entity is flowchart, subflow, etc.
        // throws exception, if can't find entity
        bool IsTheEntityIsFolder(AbstractUserContext context, string entityId);

        /// <summary>
        ///     Get content for current folder
        /// </summary>
        /// <param name="context">current user context</param>
        /// <param name="folderId">folder id</param>
        /// <returns>List of objects for items in folder</returns>
        List<FolderContentItem> GetFolderContent(AbstractUserContext context, string folderId);

        // get filtered folder content
        List<FolderContentItem> GetFolderContent(AbstractUserContext context, string folderId, FilterDescription filterInfo, int page, int itemsOnPage,
            out int totalItems);

        List<string> GetTypesListInFolder(AbstractUserContext context, string folderId);

        /// <summary>
        /// pageNo is 1-based; totalItemsFound counts all matches before paging.
        /// </summary>
        EntityHeaderData[] DoSearch(AbstractUserContext context, string textToSearch, out int totalItemsFound, int pageNo, int itemsOnPage);
        /// <summary>
        /// An empty or null type searches across all types.
        /// </summary>
        EntityHeaderData[] DoAdvancedSearch(AbstractUserContext context, string textToSearch, string type, string createdBy,
            string modifiedBy,
            System.DateTime? createdInValue, System.DateTime? updatedInValue, out int totalItemsFound, int pageNo,
            int itemsOnPage);

        /// <summary>
        /// Returns a relative page link, Folder.aspx for a folder and Item.aspx for any other
        /// entity, rather than a plain path.
        /// </summary>
        string GetPathOfEntity(AbstractUserContext userContext, string entityId);

        /// <summary>
        /// path is the slash-separated folder path that the folder service resolves.
        /// </summary>
        Folder GetCurrentFolder(AbstractUserContext context, string path);


        /// <summary>
        /// page is 1-based; totalItems is the action count before paging.
        /// </summary>
        List<BaseActionType> GetEntityActions(AbstractUserContext context, string entityType, string entityId, int page,
            int itemsOnPage, out int totalItems);

        // Get folder description
        string GetFolderDescription(AbstractUserContext context, string folderId);

        // Get entity by id   
        EntityHeaderData GetEntity(AbstractUserContext context, string entityId);

        // Get entity description
        string GetEntityDescription(AbstractUserContext context, EntityHeaderData entity);

        // get types data
        string[] GetAllTypesNames(AbstractUserContext context);
    }
}
