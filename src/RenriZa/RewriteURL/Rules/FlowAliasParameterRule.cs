/*
 * Replaces a FlowAlias query parameter with the FlowId that Helper.GetFlowIdByAlias resolves for
 * it, so the query then carries the key FlowIdParameterRule looks for. The location is left
 * unchanged, and GetProcessingInstruction returns Continue.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System;
using System.Web;

namespace RenriZa.RewriteURL.Rules
{
    public class FlowAliasParameterRule : IRewriteRule
    {
        const string FLOW_ALIAS_PARAM_NAME = "FlowAlias";
        public string Name => "Flow Alias Parameter Rule";
        public int Order => 99;
        public Processing GetProcessingInstruction(RewriteContext context)
        {
            return Processing.Continue;
        }
        public bool IsMatch(RewriteContext context)
        {
            if (context.QueryString.AllKeys.Contains(FLOW_ALIAS_PARAM_NAME, StringComparer.OrdinalIgnoreCase))
            {
                Regex pageIsSupportedRegex = RewriteContext.PARAMETER_RULE_REGEX;
                if (pageIsSupportedRegex.IsMatch(context.Location))
                {
                    string flowAliasName = context.QueryString[FLOW_ALIAS_PARAM_NAME];
                    string flowId = Helper.GetFlowIdByAlias(flowAliasName);
                    // An alias that resolves to null or empty leaves FlowAlias in the query and
                    // returns false, and no FlowId is added.
                    if (!string.IsNullOrEmpty(flowId))
                    {
                        context.RemoveInQueryString(FLOW_ALIAS_PARAM_NAME);
                        // This uses the constant from FlowIdParameterRule, so the added key is
                        // exactly "FlowId".
                        context.AddToQueryString(FlowIdParameterRule.FLOW_ID_PARAM_NAME, flowId);
                        return true;
                    }
                    else
                        return false;
                }
            }
            return false;
        }
    }
}
