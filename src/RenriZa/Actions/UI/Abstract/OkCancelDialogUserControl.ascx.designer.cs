namespace RenriZa.Actions.UI.Abstract
{
    public partial class OkCancelDialogUserControl
    {
        protected global::System.Web.UI.WebControls.Button btnOK;
        protected global::System.Web.UI.WebControls.Button btnCancel;
    }
}
