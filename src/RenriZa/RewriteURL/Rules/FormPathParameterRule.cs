/*
 * Resolves a FormPath query value to a registration ID through Helper.GetElementRegistrationID and
 * replaces the FormPath key with a FormId key that holds the ID. The location is left untouched.
 * IsMatch always returns false and GetProcessingInstruction returns Continue, so the rule only
 * edits the query string, into the FormId form that FormIdParameterRule reads.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;


namespace RenriZa.RewriteURL.Rules
{
    public class FormPathParameterRule: IRewriteRule {
        private const string FORM_PATH_PARAM_NAME = "FormPath";

        public string Name {
            get { return "Form Path Rule"; }
        }

        public int Order
        {
            get { return 91; }
        }
        
        public Processing GetProcessingInstruction(RewriteContext context) {
            return Processing.Continue;
        }

        public bool IsMatch(RewriteContext context) {
            if (context.QueryString.AllKeys.Contains(FORM_PATH_PARAM_NAME,StringComparer.OrdinalIgnoreCase)) {
                Regex parameterRuleRegex = RewriteContext.PARAMETER_RULE_REGEX;
                if (parameterRuleRegex.IsMatch(context.Location)) {
                    string formPath = context.QueryString[FORM_PATH_PARAM_NAME];

                    string formId = Helper.GetElementRegistrationID(formPath);
                    // When the lookup gives null or empty, FormPath stays in the query and no
                    // FormId is added.
                    if (!String.IsNullOrEmpty(formId))
                    {
                        context.RemoveInQueryString(FORM_PATH_PARAM_NAME);
                        context.AddToQueryString("FormId", formId);
                    }
                }
            }
            return false;
        }

    }
}
