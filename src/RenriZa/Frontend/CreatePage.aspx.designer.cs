namespace RenriZa.Frontend
{
    public partial class CreatePage
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label errorlog;

        protected global::System.Web.UI.WebControls.TextBox txtPageName;

        protected global::System.Web.UI.WebControls.TextBox txtPageDescription;

        protected global::System.Web.UI.WebControls.TextBox txtPageKeywords;

        protected global::System.Web.UI.WebControls.DropDownList selectPageTemplate;

        protected global::System.Web.UI.WebControls.RadioButton radioTopLevel;

        protected global::System.Web.UI.WebControls.RadioButton radioCurrentPage;

        protected global::System.Web.UI.WebControls.Label lblPathLength;

        protected global::System.Web.UI.WebControls.RadioButton radioCreateunder;

        protected global::System.Web.UI.WebControls.HiddenField txtCreateunderpageId;

        protected global::System.Web.UI.WebControls.TextBox txtCreateunder;

        protected global::System.Web.UI.WebControls.Button btnClancel;

        protected global::System.Web.UI.WebControls.Button dtnCreate;
    }
}
