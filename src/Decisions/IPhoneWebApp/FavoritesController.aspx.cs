/*
 * Adds one folder to the user's favorites or removes it, based on query values, then returns the
 * user to the folders list.
 */
using System;
using Decisions.IPhoneWebApp.AppCode.Abstract;
using Decisions.IPhoneWebApp.AppCode.Concrete;

namespace Decisions.IPhoneWebApp
{
	public partial class FavoritesController1 : BasePage
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			string folderId = Request.Params["folderId"];
			string operationType = Request.Params["operation"];

			// Response.Redirect ends the response, so the switch is never reached when folderId or
			// operation is missing.
			if (string.IsNullOrEmpty(folderId) || string.IsNullOrEmpty(operationType))
				Response.Redirect("~/IPhone/Folders.aspx");

			switch (operationType)
			{
				case "Add-To-Favorites":
					RepositoryFactory.GetInstance().FoldersRepository().AddFolderToFavoriteList(Request.GetCurrentContext(), folderId);
					break;
				case "Remove-From-Favorites":
					RepositoryFactory.GetInstance().FoldersRepository().RemoveFolderFromFavoriteList(Request.GetCurrentContext(), folderId);
					break;
				// Any operation other than the two exact, case-sensitive strings above throws.
				default:
					throw new ArgumentOutOfRangeException();
			}

			string path = RepositoryFactory.GetInstance().FoldersRepository().GetPathOfEntity(Request.GetCurrentContext(), folderId).Trim();

			Response.Redirect("~/IPhone/Folders.aspx");
		}
	}
}
