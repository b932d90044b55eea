/*
 * Tree node pairing one FolderForTree with its child nodes. The constructor starts an empty child
 * list, so HasSubfolders is false until ServiceFoldersRepository adds children.
 */
using DecisionsFramework.ServiceLayer.Services.Folder;
using System.Collections.Generic;

namespace RenriZa.Repositories.Concrete
{
    public partial class FolderWrapper
    {
        public FolderWrapper()
        {
            InnerFolders = new List<FolderWrapper>();
        }
        public FolderForTree Folder { get; set; }

        public List<FolderWrapper> InnerFolders { get; set; }

        public bool HasSubfolders
        {
            get
            {
                return InnerFolders.Count > 0;
            }
        }

        public override string ToString()
        {
            return string.Format("Folder: {0}", Folder.FolderName);
        }
    }
}
