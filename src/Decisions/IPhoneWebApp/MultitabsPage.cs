/*
 * Adds the selected tab index, parsed from the viewType request value, to BasePage.
 */
using System;
using System.Web;

namespace Decisions.IPhoneWebApp
{
	public class MultitabsPage : BasePage
	{
		protected int GetCurrentTabIndex()
		{
			if (string.IsNullOrEmpty(Request["viewType"]))
				return 0;
			return (int)Enum.Parse(typeof(ViewFolderType), Request["viewType"]);
		}
	}
}
