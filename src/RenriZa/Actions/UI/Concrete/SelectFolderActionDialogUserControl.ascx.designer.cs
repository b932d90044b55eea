namespace RenriZa.Actions.UI.Concrete
{
    public partial class SelectFolderActionDialogUserControl
    {
        protected global::System.Web.UI.WebControls.DropDownList ddFoldersTree;
    }
}
