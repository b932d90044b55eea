namespace Decisions.IPhoneWebApp
{
	public partial class FavoritesController1
	{
		protected global::System.Web.UI.HtmlControls.HtmlForm form1;
	}
}
