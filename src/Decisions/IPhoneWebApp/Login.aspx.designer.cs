namespace Decisions.IPhoneWebApp
{
	public partial class Login
	{
		protected global::System.Web.UI.WebControls.RequiredFieldValidator rqValUsername;
		protected global::System.Web.UI.WebControls.RegularExpressionValidator regexpValUsername;
		protected global::System.Web.UI.WebControls.Label lbInvalidUsername;
		protected global::System.Web.UI.WebControls.TextBox tbUserName;
		protected global::System.Web.UI.WebControls.RequiredFieldValidator PasswordRequired;
		protected global::System.Web.UI.WebControls.TextBox tbPassword;
		protected global::System.Web.UI.WebControls.CheckBox cbRememberMe;
		protected global::System.Web.UI.WebControls.Button btnLogin;
	}
}
