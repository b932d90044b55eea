/*
 * Builds FolderWrapper models for the folder at a given path. GetFolderTree fetches the user's
 * whole tree from FolderServiceClient and finds, depth-first, the node whose Folder path equals
 * currentPath without regard to case. Recurse then copies that node and its descendants into
 * wrappers, so the result holds at most one top-level entry.
 */
using DecisionsFramework.ServiceLayer.Services.Folder;
using System;
using System.Collections.Generic;
using System.Linq;
using RenriZa.Repositories.Abstract;
using RenriZa.Extensions;
using DecisionsFramework.ServiceLayer.Utilities;

namespace RenriZa.Repositories.Concrete
{
    public class FoldersRepository : IFoldersRepository
    {
        public List<FolderWrapper> GetFolderTree(AbstractUserContext context, string currentPath)
        {
            var tree =  new FolderServiceClient().GetFolderTree
            (context);

            var result = new List<FolderWrapper>();

            var desiredFolder = FindItemInTree(currentPath, result, tree);
            // No matching path gives an empty list.
            if (desiredFolder == null)
                return result;
            var children = new List<FolderWrapper>();
            Recurse(desiredFolder, children);

            result.AddRange(children);

            return result;
        }

        public bool IsTheEntityIsFolder(AbstractUserContext context, string entityId)
        {
            return new FolderServiceClient().IsEntityAssignedAsFolder(context, entityId);
        }

        private SimpleFolderNode GetItemInTreeRecursive(string desiredPathToFind, SimpleFolderNode[] folderNodesTree,
            ref List<string> alreadyChecked)
        {
            // alreadyChecked works as a path stack: each folder is pushed on entry and removed
            // after a miss, so on a match it holds the chain of ancestors.
            foreach (SimpleFolderNode folder in folderNodesTree)
            {
                alreadyChecked.Add(folder.Folder);

                if (alreadyChecked.Last().Equals(desiredPathToFind, StringComparison.OrdinalIgnoreCase))
                    return folder;

                var children = folder.Children;

                if (children != null && children.Length > 0)
                {
                    var recursiveItem = GetItemInTreeRecursive(desiredPathToFind, folder.Children, ref alreadyChecked);
                    if (recursiveItem != null)
                        return recursiveItem;
                }

                alreadyChecked.Remove(folder.Folder);
            }
            return null;
        }

        private SimpleFolderNode FindItemInTree(string currentPath, List<FolderWrapper> models, SimpleFolderNode[] folders)
        {
            var alreadyChecked = new List<string>();
            var desiredItem = GetItemInTreeRecursive(currentPath, folders, ref alreadyChecked);
            return desiredItem;
        }

        private void Recurse(SimpleFolderNode myTree, List<FolderWrapper> models)
        {
            var modelWrapper = new FolderWrapper
            {
                Id = models.Count + 1,
                Text = myTree.Folder.GetFolderNameFromPath(),
                Path = myTree.Folder,
                IsExpanded = true
            };

            models.Add(modelWrapper);

            // A null Children leaves the wrapper's Children unset, while an empty array yields an
            // empty one.
            if (myTree.Children == null)
                return;

            var children = new List<FolderWrapper>();
            foreach (var child in myTree.Children)
            {
                Recurse(child, children);
            }

            modelWrapper.Children = children.ToArray();
        }
    }

    public partial class FolderWrapper : SimpleFolderNode
    {
        /// <summary>
        /// Recurse sets IsExpanded to true on every wrapper; the other added properties keep their
        /// defaults here.
        /// </summary>
        public bool IsSelected { get; set; }
        public bool IsExpanded { get; set; }
        public int ServiceTypeDbId { get; set; }
        public string TypePath { get; set; }
    }
}
