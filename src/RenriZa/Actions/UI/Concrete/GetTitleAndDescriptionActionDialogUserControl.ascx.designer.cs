namespace RenriZa.Actions.UI.Concrete
{
    public partial class GetTitleAndDescriptionActionDialogUserControl
    {
        protected global::System.Web.UI.WebControls.TextBox tbTitle;
        protected global::System.Web.UI.WebControls.TextBox tbDescription;
    }
}
