/*
 * Sends a request carrying a ForgotPassword query key to ~/ForgotPassword.aspx, provided the
 * location matches RewriteContext.PARAMETER_RULE_REGEX; GetProcessingInstruction always returns
 * Stop.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

namespace RenriZa.RewriteURL.Rules {
    public class ForgotPasswordParameterRule: IRewriteRule {
        private const string FORGOT_PASSWORD_PARAM_NAME = "ForgotPassword";

        public string Name {
            get { return "Forgot Password Rule"; }
        }

        public int Order
        {
            get { return 111; }
        }

        public Processing GetProcessingInstruction(RewriteContext context) {
            return Processing.Stop;
        }

        public bool IsMatch(RewriteContext context) {
            if (context.QueryString.AllKeys.Contains(FORGOT_PASSWORD_PARAM_NAME,StringComparer.OrdinalIgnoreCase)) {
                Regex parameterRuleRegex = RewriteContext.PARAMETER_RULE_REGEX;
                if (parameterRuleRegex.IsMatch(context.Location)) {
                    bool boolValue = false;
                    // bool.TryParse accepts "true" or "false" in any case, so either value
                    // redirects; an unparseable value leaves the location unchanged but the rule
                    // still reports a match.
                    if (bool.TryParse(context.QueryString[FORGOT_PASSWORD_PARAM_NAME], out boolValue))
                        context.Location = context.ResolveLocation("~/ForgotPassword.aspx");
                    return true;
                }
            }

            return false;
        }
    }
}
