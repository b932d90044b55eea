namespace RenriZa.Actions.UI.Concrete
{
    public partial class SelectEntityActionDialogUserControl
    {
        protected global::System.Web.UI.WebControls.DropDownList ddFoldersTree;
    }
}
