/*
 * Replaces a TelephonyFlowPath query parameter on a root request with a TelephonyFlowId parameter
 * that holds the registration ID looked up by Helper.GetElementRegistrationID. IsMatch always
 * returns false, so the rule only edits the query string and never claims the request. Its Order
 * of 95 is below the 105 of TelephonyFlowIdParameterRule, which reads the parameter this rule
 * adds.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage;
using System.Text.RegularExpressions;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.Design.Flow;

namespace RenriZa.RewriteURL.Rules
{
    public class TelephonyFlowPathParameterRule : IRewriteRule
    {
        private const string TELEPHONY_FLOW_PATH_PARAM_NAME = "TelephonyFlowPath";

        public string Name
        {
            get { return "Telephony Flow Path Rule"; }
        }

        public int Order
        {
            get { return 95; }
        }

        public Processing GetProcessingInstruction(RewriteContext context)
        {
            return Processing.Stop;
        }

        public bool IsMatch(RewriteContext context)
        {
            string match = context.ResolveLocation("^~/?$");
            Regex regex = new Regex(match, RegexOptions.IgnoreCase);

            if (regex.IsMatch(context.Location))
            {
                if (context.QueryString.AllKeys.Contains(TELEPHONY_FLOW_PATH_PARAM_NAME, StringComparer.OrdinalIgnoreCase))
                {
                    string telephonyFlowParamValue = context.QueryString[TELEPHONY_FLOW_PATH_PARAM_NAME];
                    string flowRegitrationid = Helper.GetElementRegistrationID(telephonyFlowParamValue);

                    // If the lookup yields null or an empty string, the path parameter stays as it
                    // is and no id is added.
                    if (!string.IsNullOrEmpty(flowRegitrationid))
                    {
                        context.RemoveInQueryString(TELEPHONY_FLOW_PATH_PARAM_NAME);
                        context.AddToQueryString(TelephonyFlowIdParameterRule.TELEPHONY_FLOW_ID_PARAM_NAME, flowRegitrationid);
                    }
                }
            }

            // False even after a successful substitution, so the request stays open to the other
            // rules.
            return false;
        }
    }
}
