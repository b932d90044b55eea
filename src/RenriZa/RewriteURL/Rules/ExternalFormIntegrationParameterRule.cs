/*
 * Routes requests that carry both flowsessionID and stepid keys, matched case-insensitively, to
 * the HUI ExternalFormStepIntegrationDetailDesignTime view.
 */
using System;
using System.Linq;
using System.Web;

namespace RenriZa.RewriteURL.Rules
{
    public class ExternalFormIntegrationParameterRule : IRewriteRule
    {
        const string FLOW_SESSION_ID = "flowsessionID";
        const string STEP_ID = "stepid";

        public string Name => "External Form Integration Rule ";
        public int Order => 80;
        public Processing GetProcessingInstruction(RewriteContext context)
        {
            return Processing.Stop;
        }
        public bool IsMatch(RewriteContext context)
        {

            // No PARAMETER_RULE_REGEX check is made here, so the rule fires on any location as
            // long as both keys are present.
            if (context.QueryString.AllKeys.Contains(FLOW_SESSION_ID, StringComparer.OrdinalIgnoreCase) && context.QueryString.AllKeys.Contains(STEP_ID, StringComparer.OrdinalIgnoreCase))
            {
                context.Location = context.ResolveLocation("~/{0}/Integration/ExternalFormStepIntegrationDetailDesignTime", "HUI");
                return true;
            }
            else
                return false;
        }
    }

}
