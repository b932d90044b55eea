/*
 * Sends custom-form post-backs and returns, flagged by the action query value, to
 * ~/PostCustomFormDataToFlow. When the original path has a UI mode segment, that segment is
 * recorded as preferedmode. GetProcessingInstruction always returns Stop.
 */
using System.Text.RegularExpressions;

namespace RenriZa.RewriteURL.Rules {
    public class PostCustomFormDataRule : IRewriteRule {
        public string Name {
            get { return "Post Custom Form Data Rule"; }
        }

        public int Order {
            get { return 99; }
        }

        public Processing GetProcessingInstruction(RewriteContext context) {
            return Processing.Stop;
        }

        public bool IsMatch(RewriteContext context) {
            // The values are compared with ==, so the action value must match in exact case.
            if (context.ContainsKeyInQueryString("action") && context.QueryString["action"] == "PostCustomFormDataToFlow" ||
                context.QueryString["action"] == "ReturnFromCustomForm") {
                Regex parameterRuleRegex = RewriteContext.PARAMETER_RULE_REGEX;
                if (parameterRuleRegex.IsMatch(context.Location)) {
                    // Builds "^~/(modes)/(.*)?$" through the context, so group 1 is the UI mode
                    // code directly after the application root.
                    var preferedModePattern = context.ResolveLocation("^~/{0}/(.*)?$", "(STUDIOH|STUDIOS|STUDIO|HUI|SL|H|NoSL|T|M)");
                    // Built on each call because the pattern depends on how the context resolves
                    // "~".
                    var preferedModeRegex = new Regex(preferedModePattern, RegexOptions.IgnoreCase);

                    if ( preferedModeRegex.IsMatch(context.Location) ) {
                        var match = preferedModeRegex.Match(context.Location);
                        var preferedMode = match.Groups[1].Value;
                        // Example: a location under the HUI segment adds preferedmode=HUI, with
                        // the casing taken from the URL.
                        context.AddToQueryString("preferedmode", preferedMode);
                    }
                    // Set only after the mode is read, since it replaces the path the mode came
                    // from.
                    context.Location = context.ResolveLocation("~/PostCustomFormDataToFlow");
                    return true;
                }
            }

            return false;
        }
    }
}
