/*
 * Routes a request carrying a MatrixRuleId query key when the location matches
 * RewriteContext.PARAMETER_RULE_REGEX. The optional Action key picks the target: API details, the
 * HTML designer or home page, or the ~/RunService endpoint with the ID as componentRegistrationId.
 * Edit routing lives in UpdateMatrixRuleEditLocation, which renames the key and checks for a
 * folderid key. GetProcessingInstruction always returns Stop.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

namespace RenriZa.RewriteURL.Rules {
    public class MatrixRuleIdParameterRule: IRewriteRule {
        public const string MATRIX_RULE_ID_PARAM_NAME = "MatrixRuleId";
        private const string ACTION_PARAM_NAME = "Action";

        public string Name {
            get { return "Matrix Rule Rewrite Rule"; }
        }

        public int Order
        {
            get { return 106; }
        }

        public Processing GetProcessingInstruction(RewriteContext context) {
            return Processing.Stop;
        }
        
        public bool IsMatch(RewriteContext context) {
            if (context.QueryString.AllKeys.Contains(MATRIX_RULE_ID_PARAM_NAME, StringComparer.OrdinalIgnoreCase)) {
                Regex parameterRuleRegex = RewriteContext.PARAMETER_RULE_REGEX;
                if (parameterRuleRegex.IsMatch(context.Location)) {
                    string matrixRuleId = context.QueryString[MATRIX_RULE_ID_PARAM_NAME];

                    if (context.QueryString.AllKeys.Contains(ACTION_PARAM_NAME, StringComparer.OrdinalIgnoreCase)) {
                        // Lowercased so the cases below match regardless of case, e.g.
                        // Action=ViewAPI reaches "viewapi".
                        string actionParamValue = context.QueryString[ACTION_PARAM_NAME].ToLower();
                        switch (actionParamValue) {
                            case "viewapi":
                                // view api details
                                context.Location = context.ResolveLocation(string.Format("~/{0}/Action/ViewIntegrationDetails", Helper.UI_HTML));
                                // Rename rather than add, so the details page receives the ID only
                                // under componentRegistrationId.
                                context.ReplaceKeyInQueryString(MATRIX_RULE_ID_PARAM_NAME, "componentRegistrationId");
                                break;
                            case "edit":
                                UpdateMatrixRuleEditLocation(context, matrixRuleId);
                                break;
                            case "api":
                                // run api
                                context.AddToQueryString("elementtype", "Rule");
                                context.Location = context.ResolveLocation(string.Format("~/RunService"));
                                context.AddToQueryString("componentRegistrationId", matrixRuleId);
                                break;
                            // Any other action value runs the service the same way as a request
                            // with no Action.
                            default:
                                // run api
                                context.Location = context.ResolveLocation(string.Format("~/RunService"));
                                context.AddToQueryString("componentRegistrationId", matrixRuleId);
                                break;
                        }
                    }
                    else {
                        // run api
                        context.Location = context.ResolveLocation(string.Format("~/RunService"));
                        context.AddToQueryString("componentRegistrationId", matrixRuleId);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Renames the key so the target receives the ID as matrixRuleId. It then goes to the HTML
        /// Home/index page when a folderid key is present, and to the MatrixRuleDesigner otherwise.
        /// </summary>
        private void UpdateMatrixRuleEditLocation(RewriteContext context, string ruleId) {
            context.ReplaceKeyInQueryString(MATRIX_RULE_ID_PARAM_NAME, "matrixRuleId");

            ForceMode forceMode = Helper.DetectForceMode(context);
            if (context.ContainsKeyInQueryString("folderid")) {
                // from tree view
                context.Location = context.ResolveLocation(string.Format("~/{0}/Home/index", Helper.UI_HTML));
            }
            else {
                // from toolbar link
                context.Location = context.ResolveLocation(string.Format("~/{0}/FlowDesigner/MatrixRuleDesigner", Helper.UI_HTML));
            }
        }
    }
}
