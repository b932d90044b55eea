namespace Decisions.IPhoneWebApp
{
	public partial class Folder
	{
		protected global::Decisions.IPhoneWebApp.UserControls.SearchBarWebUserControl searchBar;
		protected global::Decisions.IPhoneWebApp.UserControls.BreadCrumbWebUserControl breadCrumb;
		protected global::Decisions.IPhoneWebApp.UserControls.UserFilterWebUserControl userFilter;
		protected global::System.Web.UI.WebControls.Repeater rpItems;
		protected global::System.Web.UI.WebControls.Panel pShowHiddenItems;
		protected global::System.Web.UI.WebControls.LinkButton lbShowHiddenItems;
		protected global::Decisions.IPhoneWebApp.UserControls.PagerWebUserControl pager;
		protected global::System.Web.UI.HtmlControls.HtmlInputHidden hiddenActionId;
		protected global::System.Web.UI.WebControls.LinkButton lbExecuteAction;
		protected global::Decisions.IPhoneWebApp.UserControls.ActionsListUserControl actionsList;
		protected global::Decisions.IPhoneWebApp.UserControls.DetailsUserControl details;
	}
}
