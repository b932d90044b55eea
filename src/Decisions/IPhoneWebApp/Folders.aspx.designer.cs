namespace Decisions.IPhoneWebApp
{
	public partial class Folders
	{
		protected global::System.Web.UI.WebControls.Repeater rptTree;
		protected global::System.Web.UI.WebControls.Repeater rptRecent;
		protected global::System.Web.UI.WebControls.Repeater rptFavorites;
	}
}
