/*
 * Node of the folder tree on the folders list. It wraps one FolderForTree with parent and child
 * links and display flags, and HasSubfolders is derived from the child list, which the constructor
 * starts empty.
 */
using System.Collections.Generic;
using System.Web;
using DecisionsFramework.ServiceLayer.Services.Folder;

namespace Decisions.IPhoneWebApp {
	public class FolderWrapper {
		public FolderWrapper() {
			InnerFolders = new List<FolderWrapper>();
		}

		public FolderForTree Folder { get; set; }
		public FolderWrapper ParentFolder { get; set; }
		public List<FolderWrapper> InnerFolders { get; set; }
		public bool HasSubfolders { get { return InnerFolders.Count > 0; } }
		public bool IsInCurrentPath { get; set; }

		public bool IsExpanded { get; set; }
		public bool IsCurrent { get; set; }
		public bool IsFavorite { get; set; }

		public override string ToString() {
			return string.Format("Folder: {0}", Folder.FolderName);
		}
	}
}
