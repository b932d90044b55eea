namespace RenriZa.Actions.UI.Concrete
{
    public partial class PreviewReportActionDialogUserControl
    {
        protected global::System.Web.UI.WebControls.Panel previewReportPanel;
        protected global::System.Web.UI.WebControls.Button previewReportButton;
    }
}
