/*
 * Routes a request with a FormId query key to a Silverlight form page chosen by the optional
 * Action key, passing the ID on as registrationId. The key is matched without regard to case, and
 * the location must match RewriteContext.PARAMETER_RULE_REGEX. GetProcessingInstruction always
 * returns Stop.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

namespace RenriZa.RewriteURL.Rules {
    public class FormIdParameterRule: IRewriteRule {
        /// <summary>
        /// Public so other code can use the key name; FormPathParameterRule adds a query key
        /// spelled the same way.
        /// </summary>
        public const string FORM_ID_PARAM_NAME = "FormId";
        private const string ACTION_PARAM_NAME = "Action";

        public string Name {
            get { return "Form Rule"; }
        }

        public int Order
        {
            get { return 101; }
        }

        public Processing GetProcessingInstruction(RewriteContext context) {
            return Processing.Stop;
        }
        
        public bool IsMatch(RewriteContext context) {
            if (context.QueryString.AllKeys.Contains(FORM_ID_PARAM_NAME,StringComparer.OrdinalIgnoreCase)) {
                Regex parameterRuleRegex = RewriteContext.PARAMETER_RULE_REGEX;
                if (parameterRuleRegex.IsMatch(context.Location)) {
                    string formId = context.QueryString[FORM_ID_PARAM_NAME];

                    if (context.QueryString.AllKeys.Contains(ACTION_PARAM_NAME, StringComparer.OrdinalIgnoreCase)) {
                        // Lowercased so Action=View and Action=VIEW reach the same case.
                        string actionParamValue = context.QueryString[ACTION_PARAM_NAME].ToLower();
                        switch (actionParamValue) {
                            case "view":
                                // redirect to view form
                                context.Location = context.ResolveLocation(string.Format("~/{0}/FormView.aspx", Helper.UI_SILVERLIGHT));
                                context.AddToQueryString("registrationId", formId);
                                break;
                            case "edit":
                                // redirect to edit form
                                context.Location = context.ResolveLocation(string.Format("~/{0}/FormEdit.aspx", Helper.UI_SILVERLIGHT));
                                // Renames FormId to registrationId instead of adding a copy, so
                                // the edit page sees no FormId key.
                                context.ReplaceKeyInQueryString(FORM_ID_PARAM_NAME, "registrationId");
                                break;
                            case "preview":
                                // redirect to preview form
                                context.Location = context.ResolveLocation(string.Format("~/{0}/FormPreview.aspx", Helper.UI_SILVERLIGHT));
                                context.AddToQueryString("registrationId", formId);
                                break;
                            // Any other action, e.g. Action=print, falls back to the preview page.
                            default:
                                // redirect to preview page
                                context.Location = context.ResolveLocation(string.Format("~/{0}/FormPreview.aspx", Helper.UI_SILVERLIGHT));
                                context.AddToQueryString("registrationId", formId);
                                break;
                        }
                    }
                    else {
                        // redirect to preview page
                        context.Location = context.ResolveLocation(string.Format("~/{0}/FormPreview.aspx", Helper.UI_SILVERLIGHT));
                        context.AddToQueryString("registrationId", formId);
                    }
                    // True whenever the key and path match, whichever page was chosen.
                    return true;
                }
            }

            return false;
        }

    }
}
