namespace RenriZa.Actions.UI.Concrete
{
    public partial class GetIntActionDialogUserControl
    {
        protected global::System.Web.UI.WebControls.TextBox textBox;
        protected global::System.Web.UI.WebControls.CustomValidator ccvalDate;
    }
}
