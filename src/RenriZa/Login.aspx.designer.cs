namespace RenriZa
{
    public partial class Login
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label lbl_error;

        protected global::System.Web.UI.WebControls.TextBox txt_login_username;

        protected global::System.Web.UI.WebControls.TextBox txt_login_password;

        protected global::System.Web.UI.WebControls.CheckBox cb_remember;

        protected global::System.Web.UI.WebControls.Button btn_login_submit;

        protected global::System.Web.UI.WebControls.Button btn_guest;

        protected global::System.Web.UI.WebControls.HyperLink lnk_register;

        protected global::System.Web.UI.WebControls.HyperLink lnk_forgot;
    }
}
