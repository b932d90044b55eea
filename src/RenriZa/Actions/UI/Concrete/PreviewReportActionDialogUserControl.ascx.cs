/*
 * Shows a report's plain-text output as a table and offers one button that raises OnCancel. On
 * every load it asks the report view service for the text output of the report named by EntityId.
 * It adds one single-cell row per output item, then places the table in the panel. Unlike the
 * OK/Cancel dialogs, it derives directly from UserControl and has no BeforeCancel hook.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using RenriZa.Actions.UI.Abstract;

namespace RenriZa.Actions.UI.Concrete
{
    public partial class PreviewReportActionDialogUserControl : UserControl
    {
        /// <summary>
        /// Must be set by the host before Page_Load, which passes it to the report service.
        /// </summary>
        public string EntityId
        {
            get;
            set;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            var client = new DecisionsFramework.Design.Report.Service.ReportViewServiceClient();

            // Requests the Text output type; the third argument is passed as null.
            var reportText = client.GetReportTextOutput(RequestHelper.GetCurrentContext(Request), EntityId, null, DecisionsFramework.Design.Report.Service.Comunication.ReportTextOutputType.Text);


            System.Web.UI.HtmlControls.HtmlTable table = new System.Web.UI.HtmlControls.HtmlTable();
            int rowCount = 0;
            // One row with a single cell per output item, in the order the service returns them.
            foreach (DecisionsFramework.Design.Report.Service.Comunication.ReportTextOutput text in reportText)
            {
                System.Web.UI.HtmlControls.HtmlTableRow row = new System.Web.UI.HtmlControls.HtmlTableRow();
                table.Rows.Add(row);

                System.Web.UI.HtmlControls.HtmlTableCell cell = new System.Web.UI.HtmlControls.HtmlTableCell();
                row.Cells.Add(cell);

                // InnerText HTML-encodes the text, so markup in the report output is shown
                // literally.
                cell.InnerText = text.ItemText;
                // Set inside the loop, so a report with no items leaves the table width unset.
                table.Width = "100%";

                //format rows like gridview

                if (rowCount % 2 == 0)
                {
                    // The -moz- prefix targets Firefox. Both branches add this same gradient and
                    // increment rowCount.
                    row.Style.Add("background", "-moz-linear-gradient(top, #fafbff, #a3bad4)");
                    rowCount++;
                    continue;

                }
                row.Style.Add("background", "-moz-linear-gradient(top, #fafbff, #a3bad4)");
                rowCount++;
                continue;

            }

            // The table is rebuilt and added on every load, postbacks included.
            previewReportPanel.Controls.Add(table);

        }

        /// <summary>
        /// The only button; it closes the preview through OnCancel.
        /// </summary>
        protected void previewReportButton_Click(object sender, EventArgs e)
        {
            DoCancel();
        }


        /// <summary>
        /// No veto step; subscribers are raised directly, and with none nothing happens.
        /// </summary>
        private void DoCancel()
        {
            if (this.OnCancel != null)
                this.OnCancel();
        }
        /// <summary>
        /// Reuses the base dialog's delegate type so hosts can attach the same handlers as for
        /// OK/Cancel dialogs.
        /// </summary>
        public event OkCancelDialogUserControl.DialogStateDelegate OnCancel;
    }


}
