/*
 * Resolves a FlowPath parameter to an element registration id and rewrites the query to carry
 * FlowId in its place, which is the key FlowIdParameterRule looks for. IsMatch returns false in
 * every case, so the rule works only through its side effects on the query string or the response.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System;
using System.Web;

namespace RenriZa.RewriteURL.Rules
{
    public class FlowPathParameterRule : IRewriteRule
    {
        public const string FLOW_PATH_PARAM_NAME = "FlowPath";
        public string Name => "Flow Path Rule";
        public int Order => 91;
        public Processing GetProcessingInstruction(RewriteContext context)
        {
            return Processing.Continue;
        }
        public bool IsMatch(RewriteContext context)
        {
            if (context.QueryString.AllKeys.Contains(FLOW_PATH_PARAM_NAME, StringComparer.OrdinalIgnoreCase))
            {
                Regex pageIsSupportedRegex = RewriteContext.PARAMETER_RULE_REGEX;
                if (pageIsSupportedRegex.IsMatch(context.Location))
                {
                    string action = context.QueryString["Action"];
                    string flowPath = context.QueryString[FLOW_PATH_PARAM_NAME];
                    string flowId = Helper.GetElementRegistrationID(flowPath);

                    // With Action=api in any case and no match, the error goes straight to the
                    // response as a 500 with the path HTML-encoded, and Response.End stops the
                    // request. Other actions throw an exception instead.
                    if (!String.IsNullOrEmpty(action) && action.ToLower() == "api" && String.IsNullOrEmpty(flowId))
                    {
                        HttpContext.Current.Response.Write($"flow not found with flowPath '{HttpUtility.HtmlEncode(flowPath)}'");
                        HttpContext.Current.Response.StatusCode = 500;
                        HttpContext.Current.Response.TrySkipIisCustomErrors = true;
                        HttpContext.Current.Response.End();
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(flowId))
                        {
                            // Example: a FlowPath=/A/B that resolves to an id leaves the query
                            // with FlowId set to that id and no FlowPath.
                            context.RemoveInQueryString(FLOW_PATH_PARAM_NAME);
                            context.AddToQueryString(FlowIdParameterRule.FLOW_ID_PARAM_NAME, flowId);
                        }
                        else
                        {
                            throw new Exception($"flow not found with flowPath '{flowPath}'");
                        }
                    }
                }
            }
            return false;
        }
    }
}
