/*
 * Lists one page of a folder's content and offers actions on it. Page_Load sends the user back to
 * the folders list when the path or folder can't be resolved. Page_PreRender runs after click
 * handlers and binds the repeater from the session filter and the pager state, so a filter change
 * made in a click shows in the same response.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;
using Decisions.IPhoneWebApp.AppCode.Concrete;
using Decisions.IPhoneWebApp.UserControls;

namespace Decisions.IPhoneWebApp
{
	public partial class Folder : MultitabsPage
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(CurrentPath) || CurrentFolder == null)
			{
				Response.Redirect("~/IPhone/Folders.aspx", true);
			}
		}

		protected string GetPath(FolderContentItem folderContentItem)
		{
			// Example: with CurrentPathForUrl Root and a subfolder named Sub A, the link is
			// <root>IPhone/Folder.aspx?foldersPath=Root/Sub+A; items that are not folders link to
			// Item.aspx with their encoded entity ID.
			if (folderContentItem.IsFolder)
				return string.Format("{0}IPhone/Folder.aspx?foldersPath={1}/{2}", MyHelpers.GetAppAbsoluteRoot(Request), CurrentPathForUrl, Server.UrlEncode(folderContentItem.EntityName));
			else
			{
				return string.Format("{0}IPhone/Item.aspx?foldersPath={2}&entityId={1}", MyHelpers.GetAppAbsoluteRoot(Request), Server.UrlEncode(folderContentItem.EntityId), CurrentPathForUrl);
			}
		}

		protected void Page_PreRender(object sender, EventArgs e)
		{
			int totalItemsCount;
			List<FolderContentItem> folderContent = RepositoryFactory.GetInstance().FoldersRepository().GetFolderContent(Request.GetCurrentContext(), CurrentFolder.FolderID, CurrentFilterDescription, pager.CurrentPage, pager.ItemsOnPage, out totalItemsCount);
			// The offer to show hidden items appears only when a filter left this page empty and
			// hidden items were not already included.
			if (folderContent.Count == 0 && CurrentFilterDescription.IsFilterSet && !CurrentFilterDescription.ShowHidden)
				pShowHiddenItems.Visible = true;

			pager.TotalItems = totalItemsCount;
			pager.UrlPrefix = string.Format("IPhone/Folder.aspx?foldersPath={0}", CurrentPathForUrl);
			rpItems.DataSource = folderContent;
			rpItems.DataBind();

			actionsList.URLPrefix = string.Format("IPhone/Folder.aspx?foldersPath={0}&viewType=Actions", CurrentPathForUrl);

		}

		protected void lbShowHiddenItems_Click(object sender, EventArgs e) {
			CurrentFilterDescription = new FilterDescription(CurrentFilterDescription.TypeName, true);
		}

		protected string TrimEntityName(FolderContentItem folderContentItem)
		{
			if (folderContentItem == null || folderContentItem.EntityName == null)
				return string.Empty;

			// A 60-character name becomes its first 50 characters followed by three dots.
			return folderContentItem.EntityName.Length > 50 ? folderContentItem.EntityName.Substring(0, 50) + "..." : folderContentItem.EntityName;
		}

		protected void lbExecuteAction_Click(object sender, EventArgs e)
		{
			// The action runs on the entity named by entityId when one is present, and otherwise
			// on the current folder.
			Response.Redirect(string.Format("{0}IPhone/ActionController.aspx?actionID={1}&entityID={2}",
											MyHelpers.GetAppAbsoluteRoot(Request),
											hiddenActionId.Value,
											(CurrentEntity == null) ? CurrentFolder.FolderID : CurrentEntity.Id));
		}	
	}
}
