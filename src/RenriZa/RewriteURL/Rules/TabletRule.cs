/*
 * Maps a request for the T path onto the H path and lets rule processing continue. Unlike
 * ForceMobileRule, it leaves the query string unchanged.
 */
using System.Web;
using System.Web.UI;
using DecisionsFramework;
using System.Text.RegularExpressions;

namespace RenriZa.RewriteURL.Rules
{
    /// <summary>
    /// Summary description for TabletRule
    /// </summary>
    public class TabletRule : IRewriteRule
    {
        #region IRewriteRule Members

        public string Name
        {
            get
            {
                return "Tablet Rule";
            }           
        }   

        public int Order
        {
            get
            {
                return 9;
            }            
        }

        public Processing GetProcessingInstruction(RewriteContext context)
        {
            return Processing.Continue;
        }

        public bool IsMatch(RewriteContext context)
        {
            // Matches ~/T or ~/T/ in any case, but nothing longer such as ~/T/x.
            string match = context.ResolveLocation("^~/T/?$");
            Regex regex = new Regex(match, RegexOptions.IgnoreCase);
            if (regex.IsMatch(context.Location))
            {
                // The location is changed before IsMatch returns true, so a match is already
                // applied when the caller sees it.
                context.Location = context.ResolveLocation("~/H/");
                return true;
            }
            return false;
        }

        #endregion
    }
}
