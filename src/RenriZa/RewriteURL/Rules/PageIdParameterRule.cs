/*
 * Routes a request with a PageId query key when the location matches PARAMETER_RULE_REGEX. The
 * Action key picks the target: the Silverlight view or edit page, or the HTML API details action.
 * Any other or missing action goes to UpdatePageLocation, which picks the Silverlight preview or
 * the HTML show page by Helper.DetectForceMode. GetProcessingInstruction always returns Stop.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

namespace RenriZa.RewriteURL.Rules {
    public class PageIdParameterRule: IRewriteRule {
        public const string PAGE_ID_PARAM_NAME = "PageId";
        private const string ACTION_PARAM_NAME = "Action";

        public string Name {
            get { return "Page Rule"; }
        }

        public int Order
        {
            get { return 103; }
        }

        public Processing GetProcessingInstruction(RewriteContext context) {
            return Processing.Stop;
        }
 
        public bool IsMatch(RewriteContext context) {
            if (context.QueryString.AllKeys.Contains(PAGE_ID_PARAM_NAME, StringComparer.OrdinalIgnoreCase)) {
                Regex parameterRuleRegex = RewriteContext.PARAMETER_RULE_REGEX;
                if (parameterRuleRegex.IsMatch(context.Location)) {
                    string pageId = context.QueryString[PAGE_ID_PARAM_NAME];

                    if (context.QueryString.AllKeys.Contains(ACTION_PARAM_NAME, StringComparer.OrdinalIgnoreCase)) {
                        // Lowercased so Action=Edit and Action=edit reach the same case.
                        string actionParamValue = context.QueryString[ACTION_PARAM_NAME].ToLower();
                        switch (actionParamValue) {
                            case "view":
                                // redirect to view page
                                context.Location = context.ResolveLocation(string.Format("~/{0}/PageView.aspx", Helper.UI_SILVERLIGHT));
                                // PageId stays in the query; the same ID is added again as
                                // registrationId.
                                context.AddToQueryString("registrationId", pageId);
                                break;
                            case "edit":
                                // redirect to edit page
                                context.Location = context.ResolveLocation(string.Format("~/{0}/PageEdit.aspx", Helper.UI_SILVERLIGHT));
                                context.AddToQueryString("registrationId", pageId);
                                break;
                            case "viewapi":
                                // view api details
                                context.Location = context.ResolveLocation(string.Format("~/{0}/Action/ViewIntegrationDetails", Helper.UI_HTML));
                                // Renamed so the details action sees the ID only as
                                // componentRegistrationId.
                                context.ReplaceKeyInQueryString(PAGE_ID_PARAM_NAME, "componentRegistrationId");
                                break;
                            // Unknown actions such as Action=preview take the same preview routing
                            // as a request with no Action.
                            default:
                                UpdatePageLocation(context);
                                break;
                        }
                    }
                    else {
                        UpdatePageLocation(context);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Renames PageId to pageid first, so the HTML show page finds the ID under that key; the
        /// force mode then decides the target page.
        /// </summary>
        private void UpdatePageLocation(RewriteContext context) {
            context.ReplaceKeyInQueryString(PAGE_ID_PARAM_NAME, "pageid");
            string pageId = context.QueryString[PAGE_ID_PARAM_NAME];

            ForceMode forceMode = Helper.DetectForceMode(context);
            // redirect to preview page
            if (forceMode == ForceMode.SL) {
                context.Location = context.ResolveLocation(string.Format("~/{0}/PagePreview.aspx", Helper.UI_SILVERLIGHT));
                // Only the Silverlight preview also receives the value as registrationId.
                context.AddToQueryString("registrationId", pageId);
            }
            else {
                context.Location = context.ResolveLocation(string.Format("~/{0}/Home/showpage", Helper.UI_HTML));
            }
        }
    }
}
