namespace Decisions.IPhoneWebApp
{
	public partial class Search
	{
		protected global::System.Web.UI.WebControls.TextBox tbSearchText;
		protected global::System.Web.UI.WebControls.Button bSearch;
		protected global::System.Web.UI.WebControls.Repeater rpItems;
		protected global::Decisions.IPhoneWebApp.UserControls.PagerWebUserControl pager;
		protected global::System.Web.UI.WebControls.TextBox tbAdvancedSearchText;
		protected global::System.Web.UI.WebControls.Button bAdvancedSearch;
		protected global::System.Web.UI.WebControls.DropDownList ddTypesList;
		protected global::System.Web.UI.WebControls.TextBox tbCreatedBy;
		protected global::System.Web.UI.WebControls.TextBox tbModifiedBy;
		protected global::System.Web.UI.WebControls.TextBox tbCreatedInNumber;
		protected global::System.Web.UI.WebControls.DropDownList ddCreatedInUnit;
		protected global::System.Web.UI.WebControls.RegularExpressionValidator rexpValCreatedIn;
		protected global::System.Web.UI.WebControls.TextBox tbModifiedInNumber;
		protected global::System.Web.UI.WebControls.DropDownList ddModifiedInUnit;
		protected global::System.Web.UI.WebControls.RegularExpressionValidator rexpValModifiedIn;
	}
}
