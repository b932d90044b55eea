namespace RenriZa.Actions.UI.Abstract
{
    public partial class ShowInformationDialogUserControl
    {
        protected global::System.Web.UI.WebControls.Button btnClose;
    }
}
