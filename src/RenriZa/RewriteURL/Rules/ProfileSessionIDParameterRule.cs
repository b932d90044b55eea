/*
 * Sends any request carrying a ProfileSessionID query key to the HTML Profiler/profile page,
 * without checking the location against PARAMETER_RULE_REGEX; GetProcessingInstruction always
 * returns Stop.
 */
using System;
using System.Linq;
using System.Web;

namespace RenriZa.RewriteURL.Rules {
    public class ProfileSessionIDParameterRule : IRewriteRule {
        private const string PROFILE_SESSION_ID_PARAM_NAME = "ProfileSessionID";

        public string Name {
            get { return "Profile SessionID Parameter Rule"; }
            // The setter is private and empty, so Name always returns the same text.
            private set { }
        }

        public int Order {
            get { return 106; }
            private set { }
        }

        public Processing GetProcessingInstruction(RewriteContext context) {
            return Processing.Stop;
        }

        public bool IsMatch(RewriteContext context) {
            if (context.QueryString.AllKeys.Contains(PROFILE_SESSION_ID_PARAM_NAME, StringComparer.OrdinalIgnoreCase)) {
                // The query string, ProfileSessionID included, is passed on unchanged.
                context.Location = context.ResolveLocation(string.Format("~/{0}/Profiler/profile", Helper.UI_HTML));
                return true;
            }
            return false;
        }

    }
}
