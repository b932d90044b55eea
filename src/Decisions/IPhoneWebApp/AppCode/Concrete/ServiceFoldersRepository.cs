/*
 * Serves the mobile folder pages by turning folder-service records into tree nodes, content rows
 * and paged lists. Type names for the whole system come from a separate data-structure client.
 * GetFolderTree fetches the favorites once and hands them to the recursive PrepareFolders, which
 * marks each node against the slash-separated current path. The paged GetFolderContent builds on
 * the unpaged overload: it filters, sorts folders first, counts, then slices. Searches and action
 * lists are paged the same way, in memory, with 1-based page numbers and the total taken before
 * slicing. GetPathOfEntity climbs parent folder ids to build a relative link to Folder.aspx or
 * Item.aspx.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Decisions.IPhoneWebApp.AppCode.Abstract;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.Design.DataStructure;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Actions.Common.Editor;
using DecisionsFramework.ServiceLayer.Actions.Common.Editor.InputConfigurations;
using DecisionsFramework.ServiceLayer.Actions.Common.Editor.ValidationConfiguration;
using DecisionsFramework.ServiceLayer.Actions.Common.Editor.ViewConfigurations;
using DecisionsFramework.ServiceLayer.Actions.Common.EventHandlers;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.Users;
using DecisionsFramework.ServiceLayer.Utilities;


namespace Decisions.IPhoneWebApp.AppCode.Concrete
{
    using Folder = DecisionsFramework.ServiceLayer.Services.Folder.Folder;

    /// <summary>
    /// Keeps no per-user state of its own: every method takes the user context and passes it to the
    /// service clients.
    /// </summary>
    public class ServiceFoldersRepository : IFoldersRepository
    {
        private readonly FolderServiceClient _folderServiceClient;
        private readonly DataStructureServiceClient _dataStructureServiceClient;

        /// <summary>
        /// Both clients are created once here and reused by every method of the instance.
        /// </summary>
        public ServiceFoldersRepository()
        {
            _folderServiceClient = new FolderServiceClient();
            _dataStructureServiceClient = new DataStructureServiceClient();
        }

        /// <summary>
        /// currentPath must not be null, because PrepareFolders splits it for every node.
        /// </summary>
        public List<FolderWrapper> GetFolderTree(AbstractUserContext context, string currentPath)
        {
            // Read once and passed down the whole recursion, so the favorite check does not query
            // the service again for each node.
            var favoritesList = _folderServiceClient.GetMyFavorites(context);
            IList<FolderForTree> rootFoldersForTree = _folderServiceClient.GetMyRootFoldersForTree(context).OrderBy(f => f.FolderName).ToList();

            var result = new List<FolderWrapper>();
            foreach (var folder in rootFoldersForTree)
            {
                // Roots get a null parent, so only their own name decides whether they lie on the
                // current path.
                result.Add(PrepareFolders(folder, null, context, currentPath, favoritesList));
            }
            return result;
        }

        public List<FolderWrapper> GetRecentFolders(AbstractUserContext context)
        {
            // SingleOrDefault below throws InvalidOperationException if two favorites share a
            // FolderID.
            var favoritesList = GetFavoritesFolders(context);
            List<FolderForTree> recentFolders = _folderServiceClient.GetMyRecentFoldersForTree(context).OrderBy(f => f.FolderName).ToList();

            var result = new List<FolderWrapper>();
            foreach (var folder in recentFolders)
            {
                result.Add(new FolderWrapper
                {
                    Folder = folder,
                    IsFavorite = favoritesList.Where(f => f.FolderID == folder.FolderID).SingleOrDefault() != null
                });
            }
            return result;
        }


        public List<Folder> GetFavoritesFolders(AbstractUserContext context)
        {
            return _folderServiceClient.GetMyFavorites(context).OrderBy(f => f.EntityName).ToList();
        }

        public void AddFolderToFavoriteList(AbstractUserContext context, string folderId)
        {
            _folderServiceClient.AddFolderToFavorites(context, folderId);
        }

        public void RemoveFolderFromFavoriteList(AbstractUserContext context, string folderId)
        {
            _folderServiceClient.RemoveFolderFromFavorites(context, folderId);
        }

        /// <summary>
        /// Any short type name containing "Folder" in any letter case counts. For example "Folder"
        /// gives true and "Flowchart" gives false. Throws when the service returns no entity for
        /// the id.
        /// </summary>
        public bool IsTheEntityIsFolder(AbstractUserContext context, string entityId)
        {
            var entity = _folderServiceClient.GetEntityByID(context, entityId);
            if (entity == null)
                throw new InvalidOperationException(String.Format("Can't find the entity with id '{0}'", entityId));
            return entity.ShortTypeName.IndexOf("Folder", StringComparison.InvariantCultureIgnoreCase) != -1;
        }

        /// <summary>
        /// Subfolders are added first, sorted by name. Entities come next, also sorted by name. An
        /// entity is skipped when its name matches an item already in the list. So a subfolder wins
        /// over a same-named entity, and of two entities with one name only the first is kept.
        /// </summary>
        public List<FolderContentItem> GetFolderContent(AbstractUserContext context, string folderId)
        {
            List<FolderForTree> subFoldersForTree = 
                _folderServiceClient.GetSubFoldersForTree(context, folderId).OrderBy(f => f.FolderName).ToList();
            List<FolderContentItem> associatedEntities = new List<FolderContentItem>();


            foreach (var folder in subFoldersForTree)
            {
                associatedEntities.Add(new FolderContentItem
                {
                    EntityName = folder.FolderName,
                    TypeName = folder.FolderTypeName,
                    CreatedBy = folder.CreatedBy,
                    IsFolder = true,
                    EntityId = folder.FolderID,
                    Hidden = folder.Hidden
                });
            }

            List<EntityHeaderData> entities = _folderServiceClient.GetAllEntities(context, folderId).OrderBy(f => f.EntityName).ToList();
            foreach (var entity in entities)
            {
                // Compares names, not ids, and rescans the growing list for each entity.
                if (!associatedEntities.Select(f => f.EntityName).Contains(entity.EntityName))
                {
                    associatedEntities.Add(new FolderContentItem
                    {
                        EntityName = entity.EntityName,
                        TypeName = entity.TypeName.Split('.').LastOrDefault(),
                        CreatedBy = entity.CreatedBy,
                        IsFolder = false,
                        EntityId = entity.Id,
                        Hidden = entity.Hidden
                    });
                }
            }
            return associatedEntities;
        }

        /// <summary>
        /// Reloads the full folder content on each call, then filters, sorts and pages it in
        /// memory.
        /// </summary>
        public List<FolderContentItem> GetFolderContent(AbstractUserContext context, string folderId, FilterDescription filterInfo, int page, int itemsOnPage,
            out int totalItems)
        {
            var items = GetFolderContent(context, folderId);
            var itemsForFiltered = items.AsEnumerable();

            if (filterInfo.IsFilterSet)
            {
                // An empty TypeName leaves the type unfiltered.
                if (filterInfo.TypeName.Length > 0)
                    itemsForFiltered =
                        itemsForFiltered.Where(f => f.TypeName.Equals(filterInfo.TypeName, StringComparison.InvariantCultureIgnoreCase));
                // With ShowHidden set, the test compares Hidden with itself and keeps every item.
                // Otherwise only items that are not hidden pass.
                itemsForFiltered = itemsForFiltered.Where(f => f.Hidden == (filterInfo.ShowHidden ? f.Hidden : false));
            }
            else
            {
                // With no filter set, hidden items are always dropped.
                itemsForFiltered = itemsForFiltered.Where(f => !f.Hidden);
            }
            // OrderByDescending on IsFolder puts folders (true) ahead of other entities, then
            // sorts by name within each group.
            items = itemsForFiltered.OrderByDescending(f => f.IsFolder).ThenBy(f => f.EntityName).ToList();
            // Counted after filtering but before paging, so callers get the size of the whole
            // filtered set.
            totalItems = items.Count;
            // page is 1-based. Page 2 with 10 per page skips 10 and returns items 11–20. Skip
            // treats a negative count as zero, so page 0 returns the first page.
            items = items.Skip((page - 1)*itemsOnPage).Take(itemsOnPage).ToList();
            return items;
        }

        public List<string> GetTypesListInFolder(AbstractUserContext context, string folderId)
        {
            // GroupBy keeps the order in which each type is first seen, giving one entry per
            // distinct type name.
            var types = GetFolderContent(context, folderId).GroupBy(f => f.TypeName).Select(f => f.Key).ToList();
            // The placeholder goes in at index 0 so it comes ahead of the real type names.
            types.Insert(0, "Select Type");
            return types;
        }

        public EntityHeaderData[] DoSearch(AbstractUserContext context, string textToSearch, out int totalItemsFound, int pageNo, int itemsOnPage)
        {
            // Only the search text is passed; the other criteria are left null or false.
            var foundEntities = _folderServiceClient.SearchEntities(context, textToSearch, null, true, false, null, null, false,
                false, null, null, null, null, null);
            // The total is the full result length, taken before the name sort and the 1-based
            // paging.
            totalItemsFound = foundEntities.Length;
            return foundEntities.OrderBy(f => f.EntityName).Skip((pageNo - 1)*itemsOnPage).Take(itemsOnPage).ToArray();
        }

        public EntityHeaderData[] DoAdvancedSearch(AbstractUserContext context, string textToSearch, string type, string createdBy, string modifiedBy, DateTime? createdInValue, DateTime? updatedInValue, out int totalItemsFound, int pageNo, int itemsOnPage)
        {
            // A null or empty type becomes an empty EntityTypeInfo array below, which places no
            // type restriction on the search.
            var entityTypes = string.IsNullOrEmpty(type) ? null : new[] { type };
            var foundEntities = _folderServiceClient.SearchEntities(context, textToSearch, (entityTypes ?? new string[0]).Select(t => new EntityTypeInfo { EntityTypeName = t }).ToArray(), true, false, createdBy, createdInValue, false, false, updatedInValue, modifiedBy, null, null, null);
            totalItemsFound = foundEntities.Length;
            return foundEntities.OrderBy(f => f.EntityName).Skip((pageNo - 1) * itemsOnPage).Take(itemsOnPage).ToArray();
        }

        public string GetPathOfEntity(AbstractUserContext userContext, string entityId)
        {
            // When the id is a folder, the walk starts at that folder itself. Otherwise it starts
            // at the entity's containing folder, and the link points to the item.
            var entity = _folderServiceClient.GetEntityByID(userContext, entityId);
            // Goes through the factory's repository, which throws if the id is unknown.
            if (RepositoryFactory.GetInstance().FoldersRepository().IsTheEntityIsFolder(userContext, entityId))
                entity = null;
            string folderId = entity == null ? entityId : entity.FolderID;
            string path = "";
            // Prepends each folder name and moves up to its parent until the parent id is empty.
            // For example, an entity in B, whose parent A has no parent, gives "A/B/" here.
            while (!string.IsNullOrEmpty(folderId))
            {
                var folderEntity = _folderServiceClient.GetEntityByID(userContext, folderId);
                path = folderEntity.EntityName + "/" + path;
                folderId = folderEntity.FolderID;
            }
            // Removes the slash left after the last name. Continuing the example, the result is
            // "Item.aspx?foldersPath=A/B&entityId=<id>".
            path = path.TrimEnd('/');
            if (entity == null)
                return String.Format("Folder.aspx?foldersPath={0}", path);
            return String.Format("Item.aspx?foldersPath={1}&entityId={0}", entityId, path);
        }

        public Folder GetCurrentFolder(AbstractUserContext context, string path)
        {
            var result = _folderServiceClient.GetFolderByPath(context, path);

            try
            {
                // The returned view data is not used. Because result.FolderID is read inside the
                // try, a null folder from the path lookup is caught as well, and null is returned.
                _folderServiceClient.GetFolderViewData(context, result.FolderID, new[] { EntityActionType.Add, EntityActionType.Delete, EntityActionType.Edit });
            }
            catch
            {
                // if we can't get access to view folder content
            }
            return result;
        }

        public List<BaseActionType> GetEntityActions(AbstractUserContext context, string entityType, string entityId, int page,
            int itemsOnPage, out int totalItems)
        {
            // Global Add actions are always included.
            List<BaseActionType> result = new List<BaseActionType>(_folderServiceClient.GetGlobalActions(context, new[] { EntityActionType.Add }));
            try
            {
                // The entity's own Add actions are appended only if this call succeeds. Any
                // exception leaves the global list alone.
                result.AddRange(_folderServiceClient.GetActionsForAnyEntity(context, new[] {EntityActionType.Add}, entityType, entityId));
            }
            catch { }
            // Sorted by Category, then counted before the 1-based paging, as in the other paged
            // methods.
            result = result.OrderBy(t => t.Category).ToList();
            totalItems = result.Count;
            result = result.Skip((page - 1)*itemsOnPage).Take(itemsOnPage).ToList();
            return result;
        }

        public string GetFolderDescription(AbstractUserContext context, string folderId)
        {
            // Folders are described by the full type name of Folder, so only the folder id is
            // needed.
            return _folderServiceClient.GetDescriptionForAnyEntity(context, typeof(Folder).FullName, folderId);
        }

        public EntityHeaderData GetEntity(AbstractUserContext context, string entityId)
        {
            return _folderServiceClient.GetEntityByID(context, entityId);
        }

        public string GetEntityDescription(AbstractUserContext context, EntityHeaderData entity)
        {
            // Uses the entity's own full TypeName, unlike the folder variant above.
            return _folderServiceClient.GetDescriptionForAnyEntity(context, entity.TypeName, entity.Id);
        }

        public string[] GetAllTypesNames(AbstractUserContext context)
        {
            return _dataStructureServiceClient.GetAllFolderEntityTypes(context);
        }

        /// <summary>
        /// Builds one node, flags it against the current path, then recurses into its sorted
        /// subfolders. Each child gets this node as its parent. Path segments are matched by folder
        /// name, not id, so any folder at any depth whose name equals a segment is flagged.
        /// </summary>
        private FolderWrapper PrepareFolders(FolderForTree folderToPrepare, FolderWrapper parentFolder, AbstractUserContext currentContext,
            string currentPath, Folder[] favoritesList)
        {
            var rootTreeFolder = new FolderWrapper
            {
                Folder = folderToPrepare,
                ParentFolder = parentFolder,
                IsFavorite = favoritesList.Where(f => f.FolderID == folderToPrepare.FolderID).SingleOrDefault() != null
            };

            // For "/Projects/Web" the split gives "", "Projects" and "Web". Folder Projects is
            // then in the path and expanded. Its child Docs is in the path only through its
            // parent, and is not expanded. Folder Web is current.
            var paths = currentPath.Split('/');
            // expand root if current path is:
            // /folder (root folder on first level)
            // /folder1/folder3 (sub folder if parent folder is on second level)
            rootTreeFolder.IsInCurrentPath = paths.Contains(folderToPrepare.FolderName) ||
                                             (parentFolder != null && paths.Contains(parentFolder.Folder.FolderName));
            rootTreeFolder.IsExpanded = paths.Contains(folderToPrepare.FolderName);
            // Only the last segment counts. A trailing slash, as in "/Projects/", leaves an empty
            // last segment, so no named folder is current.
            rootTreeFolder.IsCurrent = paths.Length > 0 ? paths[paths.Length - 1] == folderToPrepare.FolderName : false;

            // Checked first so that leaf folders skip the subfolder fetch. Each node still costs
            // at least one service call, so the number of calls grows with the tree.
            if (_folderServiceClient.HasSubFoldersInTree(currentContext, folderToPrepare.FolderID))
            {
                List<FolderForTree> subFoldersForTree =
                    _folderServiceClient.GetSubFoldersForTree(currentContext, folderToPrepare.FolderID).OrderBy(f => f.FolderName).ToList();

                foreach (var subFolder in subFoldersForTree)
                {
                    // Passing this node lets the child test its parent's name when working out its
                    // own IsInCurrentPath.
                    rootTreeFolder.InnerFolders.Add(PrepareFolders(subFolder, rootTreeFolder, currentContext, currentPath, favoritesList));
                }
            }
            return rootTreeFolder;
        }
    }
}
