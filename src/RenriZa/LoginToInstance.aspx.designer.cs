namespace RenriZa
{
    public partial class LoginToInstance
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink IElink;

        protected global::System.Web.UI.HtmlControls.HtmlForm Login;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl instance_name_container;

        protected global::System.Web.UI.WebControls.Label lbl_login_instance_name;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_instance_name;

        protected global::System.Web.UI.WebControls.DropDownList ddlInstance;

        protected global::System.Web.UI.WebControls.Label lbl_error;

        protected global::System.Web.UI.WebControls.Button btn_login_submit;
    }
}
