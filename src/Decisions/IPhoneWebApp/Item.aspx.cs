/*
 * Shows one entity within its folder. Without a path, a resolvable folder and an entityId it
 * returns to the folders list; otherwise it points the actions list at this item's Actions tab.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Decisions.IPhoneWebApp
{
	public partial class Item : MultitabsPage
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(CurrentPath) || CurrentFolder == null || CurrentEntity == null)
			{
				Response.Redirect("~/IPhone/Folders.aspx", true);
				return;
			}

			actionsList.URLPrefix = string.Format("/IPhone/Item.aspx?foldersPath={0}&entityId={1}&viewType=Actions", CurrentPathForUrl, Server.UrlEncode(CurrentEntity.Id));
		}
	}
}
