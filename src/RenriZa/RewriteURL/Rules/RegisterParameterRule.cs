/*
 * Sends a request with Register=true to ~/Register.aspx when the location matches
 * PARAMETER_RULE_REGEX; GetProcessingInstruction always returns Stop.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace RenriZa.RewriteURL.Rules {
    public class RegisterParameterRule: IRewriteRule {
        private const string REGISTER_PARAM_NAME = "Register";

        public string Name {
            get { return "Register Rule"; }
        }

        public int Order
        {
            get { return 114; }
        }

        public Processing GetProcessingInstruction(RewriteContext context) {
            return Processing.Stop;
        }

        public bool IsMatch(RewriteContext context) {

            if (context.QueryString.AllKeys.Contains(REGISTER_PARAM_NAME,StringComparer.OrdinalIgnoreCase)) {
                Regex parameterRuleRegex = RewriteContext.PARAMETER_RULE_REGEX;
                if (parameterRuleRegex.IsMatch(context.Location)) {

                    // Convert.ToBoolean accepts only "true" or "false" in any case and throws
                    // FormatException for other text; a null value gives false.
                    bool register = Convert.ToBoolean(context.QueryString[REGISTER_PARAM_NAME]);
                    if (register) context.Location = context.ResolveLocation("~/Register.aspx");
                    // True is returned for Register=false as well, with the location left
                    // unchanged.
                    return true;
                }
            }
            return false;
        }
    }
}
