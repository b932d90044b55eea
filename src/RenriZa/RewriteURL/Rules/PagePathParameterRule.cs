/*
 * Turns a PagePath query value into a PageId query value via Helper.GetElementRegistrationID and
 * leaves the location unchanged. IsMatch always returns false and GetProcessingInstruction returns
 * Continue, so the rule only rewrites the query into the PageId form that PageIdParameterRule
 * reads.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;


namespace RenriZa.RewriteURL.Rules
{
    public class PagePathParameterRule: IRewriteRule {
        private const string PAGE_PATH_PARAM_NAME = "PagePath";

        public string Name {
            get { return "Page Path Rule"; }
        }

        public int Order
        {
            get { return 92; }
        }
        
        public Processing GetProcessingInstruction(RewriteContext context) {
            return Processing.Continue;
        }

        public bool IsMatch(RewriteContext context) {
            if (context.QueryString.AllKeys.Contains(PAGE_PATH_PARAM_NAME,StringComparer.OrdinalIgnoreCase)) {
                Regex parameterRuleRegex = RewriteContext.PARAMETER_RULE_REGEX;
                if (parameterRuleRegex.IsMatch(context.Location)) {
                    string pagePath = context.QueryString[PAGE_PATH_PARAM_NAME];

                    string pageRegistrationId = Helper.GetElementRegistrationID(pagePath);
                    // If no registration ID comes back, PagePath stays in place and no PageId is
                    // added.
                    if (!String.IsNullOrEmpty(pageRegistrationId))
                    {
                        context.RemoveInQueryString(PAGE_PATH_PARAM_NAME);
                        context.AddToQueryString("PageId", pageRegistrationId);
                    }
                }
            }
            return false;
        }

    }
}
