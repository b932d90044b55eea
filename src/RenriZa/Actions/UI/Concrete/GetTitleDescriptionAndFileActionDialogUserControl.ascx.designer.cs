namespace RenriZa.Actions.UI.Concrete
{
    public partial class GetTitleDescriptionAndFileActionDialogUserControl
    {
        protected global::System.Web.UI.WebControls.TextBox tbTitle;
        protected global::System.Web.UI.WebControls.TextBox tbDescription;
        protected global::System.Web.UI.WebControls.FileUpload fuUpload;
    }
}
