namespace RenriZa {
    public partial class UnSupportedBrowser {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.HiddenField referalURL;
    }
}
