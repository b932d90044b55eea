using System.Collections.Generic;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Utilities;
using Decisions.IPhoneWebApp.AppCode.Concrete;

namespace Decisions.IPhoneWebApp.AppCode.Abstract
{
    /// <summary>
    /// Folder repository interface.
    /// </summary>
    public interface IFoldersRepository
    {
        /// <summary>
        /// Gets the folder tree.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="currentPath">The current path.</param>
        /// <returns></returns>
        List<FolderWrapper> GetFolderTree(AbstractUserContext context, string currentPath);

        /// <summary>
        /// Gets the content of the folder.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="folderId">The folder id.</param>
        /// <param name="FilterInfo">The filter info.</param>
        /// <param name="page">The page.</param>
        /// <param name="itemsOnPage">The items on page.</param>
        /// <param name="totalItems">The total items.</param>
        /// <returns></returns>
        List<FolderContentItem> GetFolderContent(AbstractUserContext context, string folderId, FilterDescription FilterInfo, int page, int itemsOnPage, out int totalItems);

        /// <summary>
        /// Gets the current folder.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        Folder GetCurrentFolder(AbstractUserContext context, string path);

        /// <summary>
        /// Gets the entity actions.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="entityType">Type of the entity.</param>
        /// <param name="entityId">The entity id.</param>
        /// <param name="page">The page.</param>
        /// <param name="itemsOnPage">The items on page.</param>
        /// <param name="totalItems">The total items.</param>
        /// <returns></returns>
        List<BaseActionType> GetEntityActions(AbstractUserContext context, string entityType, string entityId, int page, int itemsOnPage, out int totalItems);

        /// <summary>
        /// Gets the folder description.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="folderId">The folder id.</param>
        /// <returns></returns>
        string GetFolderDescription(AbstractUserContext context, string folderId);

        /// <summary>
        /// Gets the entity.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="entityId">The entity id.</param>
        /// <returns></returns>
        EntityHeaderData GetEntity(AbstractUserContext context, string entityId);

        /// <summary>
        /// Gets the entity description.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="entity">The entity.</param>
        /// <returns></returns>
        string GetEntityDescription(AbstractUserContext context, EntityHeaderData entity);

        /// <summary>
        /// Gets the types list in folder.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="folderId">The folder id.</param>
        /// <returns></returns>
        List<string> GetTypesListInFolder(AbstractUserContext context, string folderId);

        /// <summary>
        /// Does the search.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="textToSearch">The text to search.</param>
        /// <param name="totalItemsFound">The total items found.</param>
        /// <param name="pageNo">The page no.</param>
        /// <param name="itemsOnPage">The items on page.</param>
        /// <returns></returns>
        EntityHeaderData[] DoSearch(AbstractUserContext context, string textToSearch, out int totalItemsFound, int pageNo = 1, int itemsOnPage = 10);

        /// <summary>
        /// Gets the path of entity.
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="entityId">The entity id.</param>
        /// <returns></returns>
        string GetPathOfEntity(AbstractUserContext userContext, string entityId);

        /// <summary>
        /// Gets all types names.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        string[] GetAllTypesNames(AbstractUserContext context);

        /// <summary>
        /// Does the advanced search.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="textToSearch">The text to search.</param>
        /// <param name="type">The type.</param>
        /// <param name="createdBy">The created by.</param>
        /// <param name="modifiedBy">The modified by.</param>
        /// <param name="totalItemsFound">The total items found.</param>
        /// <param name="pageNo">The page no.</param>
        /// <param name="itemsOnPage">The items on page.</param>
        /// <returns></returns>
        EntityHeaderData[] DoAdvancedSearch(AbstractUserContext context, string textToSearch, string type, string createdBy, string modifiedBy, System.DateTime? createdInValue, System.DateTime? updatedInValue, out int totalItemsFound, int pageNo = 1, int itemsOnPage = 10);

        /// <summary>
        /// Gets the recent folders.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        List<FolderWrapper> GetRecentFolders(AbstractUserContext context);

        /// <summary>
        /// Gets the favorites folders.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        List<Folder> GetFavoritesFolders(AbstractUserContext context);

        /// <summary>
        /// Adds the folder to favorite list.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="folderId">The folder id.</param>
        void AddFolderToFavoriteList(AbstractUserContext context, string folderId);

        /// <summary>
        /// Removes the folder from favorite list.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="folderId">The folder id.</param>
        void RemoveFolderFromFavoriteList(AbstractUserContext context, string folderId);

        /// <summary>
        /// Tells whether the id belongs to a folder rather than another entity.
        /// </summary>
        bool IsTheEntityIsFolder(AbstractUserContext userContext, string entityId);
    }
}
