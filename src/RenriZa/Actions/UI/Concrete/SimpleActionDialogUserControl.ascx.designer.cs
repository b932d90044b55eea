namespace RenriZa.Actions.UI.Concrete
{
    public partial class SimpleActionDialogUserControl
    {
        protected global::System.Web.UI.WebControls.Label lbMsg;
    }
}
