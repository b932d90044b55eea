namespace RenriZa
{
	public partial class RegistrationSuccessful
	{
		protected global::System.Web.UI.HtmlControls.HtmlLink lnk;
		protected global::System.Web.UI.HtmlControls.HtmlForm form1;
		protected global::System.Web.UI.WebControls.Label Label1;
	}
}
