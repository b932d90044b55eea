namespace RenriZa
{
    public partial class InstanceSelection
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl login_logo;

        protected global::System.Web.UI.HtmlControls.HtmlForm Login;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl instance_panel;

        protected global::System.Web.UI.WebControls.DropDownList select_instance;

        protected global::System.Web.UI.WebControls.Label lbl_error;

        protected global::System.Web.UI.WebControls.Button btn_login_submit;

        protected global::System.Web.UI.HtmlControls.HtmlAnchor aChangeCreds;

        protected global::System.Web.UI.WebControls.HiddenField displayType;
    }
}
