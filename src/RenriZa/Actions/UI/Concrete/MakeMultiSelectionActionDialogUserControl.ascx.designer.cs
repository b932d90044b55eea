namespace RenriZa.Actions.UI.Concrete
{
    public partial class MakeMultiSelectionActionDialogUserControl
    {
        protected global::System.Web.UI.WebControls.CheckBoxList cbListSelection;
    }
}
