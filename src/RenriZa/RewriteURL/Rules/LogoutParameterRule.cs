/*
 * Treats a Logout query key like a sign-out request. When the value parses as a boolean and the
 * location matches RewriteContext.PARAMETER_RULE_REGEX, the user is signed out and sent to
 * ~/Login.aspx with AutoSignIn=false. GetProcessingInstruction always returns Stop.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Security;

namespace RenriZa.RewriteURL.Rules {
    public class LogoutParameterRule: IRewriteRule {
        private const string LOGOUT_PARAM_NAME = "Logout";

        public string Name {
            get { return "Logout Rule"; }
        }

        public int Order
        {
            get { return 113; }
        }

        public Processing GetProcessingInstruction(RewriteContext context) {
            return Processing.Stop;
        }

        public bool IsMatch(RewriteContext context) {
            if (context.QueryString.AllKeys.Contains(LOGOUT_PARAM_NAME, StringComparer.OrdinalIgnoreCase)) {
                Regex parameterRuleRegex = RewriteContext.PARAMETER_RULE_REGEX;
                if (parameterRuleRegex.IsMatch(context.Location)) {

                    bool boolValue = false;
                    // Logout=false parses too and therefore also signs out; only a non-boolean
                    // value skips the sign-out, and the rule still returns true.
                    if (bool.TryParse(context.QueryString[LOGOUT_PARAM_NAME], out boolValue)) {
                        // Clears the forms authentication ticket before the location is changed.
                        FormsAuthentication.SignOut();
                        context.Location = context.ResolveLocation("~/Login.aspx");
                        context.AddToQueryString("AutoSignIn", "false");
                    }
                    return true;
                }
            }

            return false;
        }
    }
}
