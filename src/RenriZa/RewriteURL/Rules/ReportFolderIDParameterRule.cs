/*
 * Sends any request carrying a ReportFolderID query key to ~/PrintHandler.ashx, whatever the path,
 * and leaves the query string unchanged; GetProcessingInstruction always returns Stop.
 */
using System;
using System.Linq;
using System.Web;

namespace RenriZa.RewriteURL.Rules {
    public class ReportFolderIDParameterRule: IRewriteRule {
        public const string REPORT_FOLDER_ID_PARAM_NAME = "ReportFolderID";

        public string Name {
            get { return "ReportFolderID Parameter Rule"; }
        }

        public int Order
        {
            get { return 101; }
        }

        public Processing GetProcessingInstruction(RewriteContext context) {
            return Processing.Stop;
        }

        public bool IsMatch(RewriteContext context) {
            if (context.QueryString.AllKeys.Contains(REPORT_FOLDER_ID_PARAM_NAME, StringComparer.OrdinalIgnoreCase)) {
                context.Location = context.ResolveLocation("~/PrintHandler.ashx");
                return true;
            }
            return false;
        }
    }
}
