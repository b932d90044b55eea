namespace RenriZa.Actions.UI.Concrete
{
    public partial class GetStringActionDialogUserControl
    {
        protected global::System.Web.UI.WebControls.TextBox textBox;
    }
}
