namespace RenriZa.Frontend
{
    public partial class CMS
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm pageForm;

        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::System.Web.UI.WebControls.Label lblUser;

        protected global::System.Web.UI.WebControls.Repeater repeaterPagePath;

        protected global::System.Web.UI.WebControls.PlaceHolder PlaceHolderSubPages;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder mainPlaceHolder;
    }
}
