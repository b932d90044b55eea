namespace RenriZa.Actions.UI.Concrete
{
    public partial class PickGroupsActionDialogUserControl
    {
        protected global::System.Web.UI.WebControls.CheckBoxList cbGroupsTree;
        protected global::System.Web.UI.WebControls.Panel pcbGroupsTree;
    }
}
