/*
 * Reads folder data from FolderServiceClient, both to build the folder tree and to tell folders
 * from items. GetFolderTree fetches the user's root folders, sorts them by name and builds a full
 * FolderWrapper subtree for each. It does this through the recursive PrepareFolders, which asks
 * the service for every folder's children.
 */
using RenriZa.Repositories.Abstract;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Utilities;

namespace RenriZa.Repositories.Concrete
{
    public class ServiceFoldersRepository : IFoldersRepository
    {
        private readonly FolderServiceClient _folderServiceClient;

        public ServiceFoldersRepository()
        {
            _folderServiceClient = new FolderServiceClient();
        }



        public List<FolderWrapper> GetFolderTree(AbstractUserContext context, string currentPath)
        {
            Folder[] favoritesList = _folderServiceClient.GetMyFavorites(context);
            IList<FolderForTree> rootFolders = _folderServiceClient.GetMyRootFoldersForTree(context)
                .OrderBy(f => f.FolderName).ToList();

            var folderWrappers = new List<FolderWrapper>();
            foreach (var rootFolder in rootFolders)
            {
                folderWrappers.Add(PrepareFolders(rootFolder, null, context, currentPath, favoritesList));
            }
            return folderWrappers;
        }

        /// <summary>
        /// Checks if the EntityId  
        /// is actually an ID of the Folder
        /// </summary>
        /// <returns>if the entity is a folder returns true, otherwise - item</returns>
        public bool IsTheEntityIsFolder(AbstractUserContext context, string entityId)
        {

            // The test is a case-insensitive substring search on ShortTypeName, so any type name
            // containing Folder anywhere counts as a folder.
            var entity = _folderServiceClient.GetEntityByID(context, entityId);

            // An unknown id throws InvalidOperationException rather than returning false;
            // GetPathOfEntity checks for a missing entity before calling here.
            if (entity == null)
                throw new InvalidOperationException(String.Format("Can't find the entity with id '{0}'", entityId));

            return entity.ShortTypeName.IndexOf("Folder", StringComparison.InvariantCultureIgnoreCase) != -1;
        }


        /// <summary>
        /// Builds the node for one folder and, depth first, nodes for all its descendants, with
        /// each level's children sorted by FolderName. Each folder costs one HasSubFoldersInTree
        /// call, plus one GetSubFoldersForTree call when it has children, so service calls grow
        /// with the size of the whole tree.
        /// </summary>
        FolderWrapper PrepareFolders(FolderForTree folderToPrepare, FolderWrapper parentFolder, AbstractUserContext currentContext, string currentPath,
            Folder[] favoritesList)
        {

            var folderWrapper = new FolderWrapper()
            {
                Folder = folderToPrepare
            };


            string[] pathSplit = currentPath.Split('/');
            List<FolderForTree> subfolders;
            // GetSubFoldersForTree is called only after HasSubFoldersInTree confirms children, so
            // leaf folders keep the empty list from the FolderWrapper constructor.
            if (_folderServiceClient.HasSubFoldersInTree(currentContext, folderToPrepare.FolderID))
            {
                subfolders = _folderServiceClient.GetSubFoldersForTree(currentContext, folderToPrepare.FolderID)
                    .OrderBy(f => f.FolderName).ToList();

                foreach (var subfolder in subfolders)
                {
                    folderWrapper.InnerFolders.Add(PrepareFolders(subfolder, folderWrapper, currentContext, currentPath, favoritesList));
                }
            }

            return folderWrapper;
        }


    }
}
