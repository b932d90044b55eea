namespace RenriZa
{
    public partial class ConfirmAccount
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink lnk;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label Label2;

        protected global::System.Web.UI.WebControls.Label labelName;

        protected global::System.Web.UI.WebControls.Label Label3;

        protected global::System.Web.UI.WebControls.Label labelEmail;

        protected global::System.Web.UI.WebControls.Label Label1;

        protected global::System.Web.UI.HtmlControls.HtmlAnchor ankDetails;
    }
}
