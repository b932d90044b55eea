namespace Decisions.IPhoneWebApp
{
	public partial class Application
	{
		protected global::System.Web.UI.WebControls.ContentPlaceHolder headerPlaceHolder;
		protected global::System.Web.UI.HtmlControls.HtmlForm frmMainForm;
		protected global::System.Web.UI.WebControls.ContentPlaceHolder bodyPlaceHolder;
	}
}
