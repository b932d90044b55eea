namespace RenriZa.Actions.UI.Concrete
{
    public partial class MakeStringSelectionActionDialogUserControl
    {
        protected global::System.Web.UI.WebControls.DropDownList ddSelection;
        protected global::System.Web.UI.WebControls.ListBox lbSelection;
        protected global::System.Web.UI.WebControls.RadioButtonList rbSelection;
    }
}
