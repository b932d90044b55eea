/*
 * Rewrites a request for the M path onto the H path and adds forceMobilePortal=true to the query
 * string, then lets rule processing continue. The rewrite is applied inside IsMatch, so testing
 * the rule also changes the context.
 */
using System.Web;
using System.Web.UI;
using DecisionsFramework;
using System.Text.RegularExpressions;
using DecisionsFramework.Design.Flow.Service;
using DecisionsFramework.ServiceLayer;

namespace RenriZa.RewriteURL.Rules
{
    /// <summary>
    /// Summary description for ForceMobileRule
    /// </summary>
    public class ForceMobileRule : IRewriteRule
    {
        #region IRewriteRule Members

        public string Name
        {
            get
            {
                return "Mobile Rule";
            }     
        }

        public int Order
        {
            get
            {
                // Returns 8, one less than the 9 that TabletRule returns.
                return 8;
            }            
        }

        public Processing GetProcessingInstruction(RewriteContext context)
        {
            // Continue is returned for every context.
            return Processing.Continue;
        }

        public bool IsMatch(RewriteContext context)
        {
            // The anchors and the optional slash let both ~/M and ~/M/ match but not ~/M/x, and
            // IgnoreCase also accepts ~/m.
            string match = context.ResolveLocation("^~/M/?$");
            Regex regex = new Regex(match, RegexOptions.IgnoreCase);
            if (regex.IsMatch(context.Location))
            {
                // Only reached on a match, so a true result means the location and query string
                // have already been changed.
                context.Location = context.ResolveLocation("~/H/");
                context.AddToQueryString("forceMobilePortal", "true");
                return true;
            }
            return false;
        }

        #endregion
    }
}
