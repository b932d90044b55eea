/*
 * Routes a request with a ReportId query key when the location matches PARAMETER_RULE_REGEX, using
 * the optional Action key. Edit goes through UpdateReportEditLocation. Api sends the ID as
 * componentRegistrationId to ~/RunService, and viewapi sends it under the same key to the HTML API
 * details action. Anything else runs the report through UpdateReportLocation. Both helpers rename
 * the ReportId key and use Helper.DetectForceMode to choose between Silverlight and HTML pages.
 * GetProcessingInstruction always returns Stop.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

namespace RenriZa.RewriteURL.Rules {
    public class ReportIdParameterRule: IRewriteRule {
        public const string REPORT_ID_PARAM_NAME = "ReportId";
        private const string ACTION_PARAM_NAME = "Action";

        public string Name {
            get { return "Report Rule"; }
        }

        public int Order
        {
            get { return 102; }
        }

        public Processing GetProcessingInstruction(RewriteContext context) {
            return Processing.Stop;
        }

        public bool IsMatch(RewriteContext context) {
            if (context.QueryString.AllKeys.Contains(REPORT_ID_PARAM_NAME, StringComparer.OrdinalIgnoreCase)) {
                Regex parameterRuleRegex = RewriteContext.PARAMETER_RULE_REGEX;
                if (parameterRuleRegex.IsMatch(context.Location)) {
                    string reportId = context.QueryString[REPORT_ID_PARAM_NAME];

                    if (context.QueryString.AllKeys.Contains(ACTION_PARAM_NAME, StringComparer.OrdinalIgnoreCase)) {
                        // Lowercased so Action=Edit reaches the "edit" case.
                        string actionParamValue = context.QueryString[ACTION_PARAM_NAME].ToLower();
                        switch (actionParamValue) {
                            case "edit":
                                // redirect to report edit page
                                UpdateReportEditLocation(context, reportId);
                                break;
                            case "api":
                                // run api
                                context.AddToQueryString("elementtype", "Report");
                                context.Location = context.ResolveLocation(string.Format("~/RunService"));
                                context.AddToQueryString("componentRegistrationId", reportId);
                                break;
                            case "viewapi":
                                // view api details
                                context.Location = context.ResolveLocation(string.Format("~/{0}/Action/ViewIntegrationDetails", Helper.UI_HTML));
                                // Added before ReportId is removed, so the details action gets the
                                // ID only under componentRegistrationId.
                                context.AddToQueryString("componentRegistrationId", reportId);
                                context.RemoveInQueryString(REPORT_ID_PARAM_NAME);
                                break;
                            // Unknown actions run the report, the same as a request with no
                            // Action.
                            default:
                                UpdateReportLocation(context);
                                break;
                        }
                    }
                    else {
                        UpdateReportLocation(context);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Renames ReportId to reportId so the ID travels under that key. SL mode picks the
        /// Silverlight ReportRun page and any other mode the HTML RunReport action.
        /// </summary>
        private void UpdateReportLocation(RewriteContext context) {
            context.ReplaceKeyInQueryString(REPORT_ID_PARAM_NAME, "reportId");

            ForceMode forceMode = Helper.DetectForceMode(context);
            if (forceMode == ForceMode.SL) {
                context.Location = context.ResolveLocation(string.Format("~/{0}/ReportRun.aspx", Helper.UI_SILVERLIGHT));
            }
            else {
                context.Location = context.ResolveLocation(string.Format("~/{0}/Home/RunReport", Helper.UI_HTML));
            }
        }

        /// <summary>
        /// Renames the key to reportid. In SL mode it then opens the Silverlight designer with
        /// registrationId and Action=edit added. In any other mode it strips the query and
        /// redirects to the HTML root.
        /// </summary>
        private void UpdateReportEditLocation(RewriteContext context, string reportId) {
            context.ReplaceKeyInQueryString(REPORT_ID_PARAM_NAME, "reportid");

            ForceMode forceMode = Helper.DetectForceMode(context);
            if (forceMode == ForceMode.SL) {
                context.Location = context.ResolveLocation(string.Format("~/{0}/ReportDesigner.aspx", Helper.UI_SILVERLIGHT));
                context.AddToQueryString("registrationId", reportId);
                context.AddToQueryString(ACTION_PARAM_NAME, "edit");
            }
            else {
                // silverlight did not support additional parameters
                foreach (var key in context.QueryString.AllKeys) {
                    // Leaves only a pagename key; every other key, folderid included, is removed.
                    if (key.Equals("folderid", StringComparison.OrdinalIgnoreCase) || !key.Equals("pagename", StringComparison.OrdinalIgnoreCase)) {
                        context.RemoveInQueryString(key);
                    }
                }

                context.Location = context.ResolveLocation(string.Format("~/{0}/", Helper.UI_HTML));
                // Set only on this HTML edit path; no other branch in this rule touches
                // UseRedirect.
                context.UseRedirect = true;
            }
        }
    }
}
