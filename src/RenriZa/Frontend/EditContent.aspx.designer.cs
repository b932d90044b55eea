namespace RenriZa.Frontend
{
    public partial class EditContent
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.PlaceHolder placeHolderNoName;
        protected global::System.Web.UI.WebControls.PlaceHolder placeHolderforlist;
        protected global::System.Web.UI.WebControls.Label snippetCount;
        protected global::System.Web.UI.WebControls.Repeater repeaterSnippetList;
        protected global::System.Web.UI.ScriptManager ScriptManagerEditContent;
        protected global::System.Web.UI.UpdatePanel UpdatePanelEditContent;
        protected global::System.Web.UI.WebControls.HiddenField hiddenField_SnippetName;
        protected global::System.Web.UI.WebControls.Button btn_Refresh;
        protected global::System.Web.UI.WebControls.PlaceHolder bg;
        protected global::System.Web.UI.WebControls.Button btnClancel;
        protected global::System.Web.UI.WebControls.Button btnSave;
        protected global::RenriZa.Controls.DynamicControlsPlaceholder contentscrollpane;
    }
}
