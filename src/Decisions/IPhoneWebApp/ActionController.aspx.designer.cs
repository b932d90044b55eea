namespace Decisions.IPhoneWebApp
{
	public partial class ActionController
	{
		protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
		protected global::System.Web.UI.HtmlControls.HtmlForm frmMyForm;
		protected global::System.Web.UI.WebControls.Panel pCustom;
	}
}
