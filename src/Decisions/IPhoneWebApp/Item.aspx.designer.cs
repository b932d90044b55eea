namespace Decisions.IPhoneWebApp
{
	public partial class Item
	{
		protected global::Decisions.IPhoneWebApp.UserControls.BreadCrumbWebUserControl breadCrumb;
		protected global::System.Web.UI.HtmlControls.HtmlInputHidden hiddenActionId;
		protected global::System.Web.UI.WebControls.LinkButton lbExecuteAction;
		protected global::Decisions.IPhoneWebApp.UserControls.ActionsListUserControl actionsList;
		protected global::Decisions.IPhoneWebApp.UserControls.DetailsUserControl details;
	}
}
