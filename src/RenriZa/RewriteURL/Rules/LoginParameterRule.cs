/*
 * Signs the user out and sends the request to ~/Login.aspx with AutoSignIn=false. This happens
 * when a Login query key holds a boolean value and the location matches
 * RewriteContext.PARAMETER_RULE_REGEX. GetProcessingInstruction always returns Stop.
 */
using System;
using System.Linq;
using System.Web.Security;
using System.Text.RegularExpressions;

namespace RenriZa.RewriteURL.Rules {
    public class LoginParameterRule: IRewriteRule {
        private const string LOGIN_PARAM_NAME = "Login";

        public string Name {
            get { return "Login Rule"; }
        }

        public int Order
        {
            get { return 112; }
        }

        public Processing GetProcessingInstruction(RewriteContext context) {
            return Processing.Stop;
        }

        public bool IsMatch(RewriteContext context) {

            if (context.QueryString.AllKeys.Contains(LOGIN_PARAM_NAME,StringComparer.OrdinalIgnoreCase)) {
                Regex parameterRuleRegex = RewriteContext.PARAMETER_RULE_REGEX;
                if (parameterRuleRegex.IsMatch(context.Location)) {

                    bool boolValue = false;
                    // Both "true" and "false" parse, so Login=false also signs out; a non-boolean
                    // value skips the sign-out but still returns true.
                    if (bool.TryParse(context.QueryString[LOGIN_PARAM_NAME], out boolValue)){
                        // FormsAuthentication.SignOut clears the forms authentication ticket
                        // before the login page is reached.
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
