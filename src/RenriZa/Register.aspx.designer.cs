namespace RenriZa
{
	public partial class Register
	{
		protected global::System.Web.UI.HtmlControls.HtmlForm Login;
		protected global::System.Web.UI.WebControls.Label lbl_Label;
		protected global::System.Web.UI.WebControls.TextBox txt_Email;
		protected global::System.Web.UI.WebControls.RequiredFieldValidator valIDate_UsernameRequired;
		protected global::System.Web.UI.WebControls.RegularExpressionValidator valIDate_UserEmail;
		protected global::System.Web.UI.WebControls.TextBox txt_Confirm_Email;
		protected global::System.Web.UI.WebControls.CompareValidator valIDate_ConfirmEmail;
		protected global::System.Web.UI.WebControls.TextBox txt_Password;
		protected global::System.Web.UI.WebControls.RequiredFieldValidator valIDate_password;
		protected global::System.Web.UI.WebControls.TextBox txt_Confirm_password;
		protected global::System.Web.UI.WebControls.RequiredFieldValidator rfv_ConfirmPassword;
		protected global::System.Web.UI.WebControls.CompareValidator valIDate_ConfirmPassword;
		protected global::System.Web.UI.WebControls.TextBox txt_Name;
		protected global::System.Web.UI.WebControls.TextBox txt_Address;
		protected global::System.Web.UI.WebControls.TextBox txt_ZIP;
		protected global::System.Web.UI.WebControls.RegularExpressionValidator rev_ZipCode;
		protected global::System.Web.UI.WebControls.TextBox txt_City;
		protected global::System.Web.UI.WebControls.TextBox txt_State;
		protected global::System.Web.UI.WebControls.TextBox txt_Phone;
		protected global::System.Web.UI.WebControls.RegularExpressionValidator rev_PhoneNumber;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl terms_of_service;
		protected global::System.Web.UI.WebControls.Button btn_Register;
	}
}
