namespace RenriZa.SL
{
    public partial class Error
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink lnk;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label Label1;

        protected global::System.Web.UI.WebControls.Literal litMessage;

        protected global::System.Web.UI.WebControls.Label lblErrorMsg;

        protected global::System.Web.UI.WebControls.Literal litLog;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl error_message_container;
    }
}
