/*
 * Routes supported locations that carry both FlowTrackingId and StepTrackingId to the page that
 * runs a flow by tracking id. In SL force mode that is Default.aspx under SLUI; otherwise it is
 * the HUI RunFlowWithFlowTrackingID view.
 */
using DecisionsFramework.Utilities.Platform;
using System.Web;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace RenriZa.RewriteURL.Rules
{
    public class FlowTrackingIdParameterRule : IRewriteRule
    {
        public const string FLOW_TRACKING_ID_PARAM_NAME = "FlowTrackingId";
        public const string STEP_TRACKING_ID_PARAM_NAME = "StepTrackingId";

        public string Name => "FlowTracking Id Rule";
        public int Order => 100;
        public Processing GetProcessingInstruction(RewriteContext context)
        {
            return Processing.Stop;
        }
        public bool IsMatch(RewriteContext context)
        {
            if (context.QueryString.AllKeys.Contains(FLOW_TRACKING_ID_PARAM_NAME, StringComparer.OrdinalIgnoreCase) && context.QueryString.AllKeys.Contains(STEP_TRACKING_ID_PARAM_NAME, StringComparer.OrdinalIgnoreCase))
            {
                // Builds its own location pattern instead of using
                // RewriteContext.PARAMETER_RULE_REGEX. Matching ignores case, so a lowercase
                // segment such as hui counts the same as HUI.
                string PAGE_SUPPORTED_REGEX_STRING = context.ResolveLocation("^~/(STUDIOH|STUDIOS|STUDIO|HUI|SL|H|NoSL|T|M)/");
                Regex pageIsSupportedRegex = new Regex(PAGE_SUPPORTED_REGEX_STRING, RegexOptions.IgnoreCase | RegexOptions.Compiled);
                // A location whose first segment is not one of the listed names returns false,
                // even when both keys are present.
                if (pageIsSupportedRegex.IsMatch(context.Location))
                {
                    ForceMode mode = Helper.DetectForceMode(context);
                    if (mode == ForceMode.SL)
                    {
                        context.Location = context.ResolveLocation("~/{0}/Default.aspx", "SLUI");
                    }
                    else
                    {
                        context.Location = context.ResolveLocation("~/{0}/Home/RunFlowWithFlowTrackingID", "HUI");
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
