/*
 * Rewrites a request under a NoSL segment to the same tail path under ~/HUI/ and adds
 * ForceNoSL=true to the query string; GetProcessingInstruction always returns Continue.
 */
using System;
using System.Text.RegularExpressions;

namespace RenriZa.RewriteURL.Rules {
    public class ForceNoSLRule: IRewriteRule {
        static Regex FORCE_NO_SL_REGEX = new Regex(RewriteContext.APPLICATION_BASE_PATTERN + "NoSL/(.*)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public string Name {
            get { return "No SL Rule"; }
        }

        public int Order
        {
            get { return 7; }
        }

        public Processing GetProcessingInstruction(RewriteContext context) {
            return Processing.Continue;
        }

        public bool IsMatch(RewriteContext context) {
            // The Contains test is case-sensitive, so only the exact casing "/NoSL/" reaches the
            // case-insensitive regex.
            if (context.Location.Contains("/NoSL/") && FORCE_NO_SL_REGEX.IsMatch(context.Location)) {
                var noSLMatch = FORCE_NO_SL_REGEX.Match(context.Location);
                string noSLReturnUrl = noSLMatch.Groups[1].Value;
                // Example: ".../NoSL/Home/index" keeps group 1 "Home/index" and becomes
                // ~/HUI/Home/index.
                context.Location = context.ResolveLocation(string.Format("~/HUI/{0}", noSLReturnUrl));
                context.AddToQueryString("ForceNoSL", "true");
                return true;
            }
            return false;
        }
    }
}
