/*
 * Builds the folders list page from three repository queries: the tree for the current path,
 * recent folders and favorites. Each result is bound to its repeater on every request, postbacks
 * included. The item-bound handlers pass each tree node's wrapper to its TreeNodeWebUserControl
 * and tick the favorite box of recent entries.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Decisions.IPhoneWebApp.AppCode.Abstract;
using Decisions.IPhoneWebApp.UserControls;
using DecisionsFramework.ServiceLayer.Services.Folder;

namespace Decisions.IPhoneWebApp
{
	public partial class Folders : BasePage
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			Title = "Folders List";
			IFoldersRepository foldersRepository = RepositoryFactory.GetInstance().FoldersRepository();


			List<FolderWrapper> foldersTree = foldersRepository.GetFolderTree(Request.GetCurrentContext(), CurrentPath);
			rptTree.DataSource = foldersTree;
			rptTree.DataBind();

			List<FolderWrapper> recentFolders = foldersRepository.GetRecentFolders(Request.GetCurrentContext());
			rptRecent.DataSource = recentFolders;
			rptRecent.DataBind();

			List<DecisionsFramework.ServiceLayer.Services.Folder.Folder> favoriteFolders = foldersRepository.GetFavoritesFolders(Request.GetCurrentContext());
			rptFavorites.DataSource = favoriteFolders;
			rptFavorites.DataBind();
		}

		protected void rptTree_ItemsDataBound(object sender, RepeaterItemEventArgs e)
		{
      // Header, footer and separator items carry no data item, so they are skipped.
      if (e.Item.DataItem == null)
        return;
			TreeNodeWebUserControl treeNode = (TreeNodeWebUserControl) e.Item.FindControl("treeNode");

			treeNode.FolderWrapper = (FolderWrapper)e.Item.DataItem;
		}

		protected void rptRecent_ItemDataBound(object sender, RepeaterItemEventArgs e) {
      if (e.Item.DataItem == null)
        return;
			CheckBox cb = (CheckBox)e.Item.FindControl("cbFavoritesRecent");
			// The template may lack this checkbox, in which case it is left alone.
			if (cb != null)
				cb.Checked = ((FolderWrapper)e.Item.DataItem).IsFavorite;
		}
	}
}
