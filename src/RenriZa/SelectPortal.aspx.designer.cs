namespace RenriZa
{
    public partial class SelectPortal
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl login_logo;

        protected global::System.Web.UI.HtmlControls.HtmlForm Login;

        protected global::System.Web.UI.WebControls.Button btn_user_portal;

        protected global::System.Web.UI.WebControls.Button btn_designer_portal;

        protected global::System.Web.UI.WebControls.Label lbl_choice_remember;

        protected global::System.Web.UI.WebControls.CheckBox cb_choice_remember;

        protected global::System.Web.UI.WebControls.HiddenField displayType;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_login_links;

        protected global::System.Web.UI.HtmlControls.HtmlAnchor anc_getHelp;

        protected global::System.Web.UI.HtmlControls.HtmlAnchor anc_contactUs;
    }
}
