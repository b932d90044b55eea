namespace RenriZa.Actions.UI.Concrete
{
    public partial class MakeSelectionSearchActionDialogUserControl
    {
        protected global::System.Web.UI.WebControls.TextBox tbSearch;
        protected global::System.Web.UI.WebControls.Button btnSearch;
        protected global::System.Web.UI.WebControls.ListBox lbSearchList;
    }
}
