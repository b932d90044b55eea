/*
 * Turns a root request that carries a TelephonyFlowId query parameter into a request for a flow
 * page chosen by the optional Action parameter, and stops further rule processing. Edit goes to
 * the flow editor, api to RunService, viewapi to the integration details view, and any other
 * action or no action at all to the flow runner. IsMatch does the rewrite itself and returns true
 * only when it has changed the location.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using DecisionsFramework;
using System.Text.RegularExpressions;

namespace RenriZa.RewriteURL.Rules
{
    public class TelephonyFlowIdParameterRule : IRewriteRule
    {
        /// <summary>
        /// Public because TelephonyFlowPathParameterRule adds a parameter under this name for this
        /// rule to pick up.
        /// </summary>
        public const string TELEPHONY_FLOW_ID_PARAM_NAME = "TelephonyFlowId";
        private const string ACTION_PARAM_NAME = "Action";

        public string Name
        {
            get { return "Telephony Flow Rule"; }
        }

        public int Order
        {
            get { return 105; }
        }

        public Processing GetProcessingInstruction(RewriteContext context)
        {
            // Stop is returned for every context.
            return Processing.Stop;
        }

        public bool IsMatch(RewriteContext context)
        {
            // Only the application root, with or without a trailing slash, is handled.
            string match = context.ResolveLocation("^~/?$");
            Regex regex = new Regex(match, RegexOptions.IgnoreCase);

            if (regex.IsMatch(context.Location))
            {
                // The key test ignores case, so telephonyflowid=5 is accepted as well.
                if (context.QueryString.AllKeys.Contains(TELEPHONY_FLOW_ID_PARAM_NAME, StringComparer.OrdinalIgnoreCase))
                {
                    string telephonyFlowRegistrationID = context.QueryString[TELEPHONY_FLOW_ID_PARAM_NAME];

                    if (context.QueryString.AllKeys.Contains(ACTION_PARAM_NAME, StringComparer.OrdinalIgnoreCase))
                    {
                        // Lowering the value makes the switch ignore case, for example Action=Edit
                        // selects the edit branch.
                        string action = context.QueryString[ACTION_PARAM_NAME].ToLower();

                        switch (action)
                        {
                            case "edit":
                                // The edit and api branches add the id under a new key but leave
                                // TelephonyFlowId in the query string.
                                context.Location = context.ResolveLocation("~/SL/FlowEdit.aspx");
                                context.AddToQueryString("registrationId", telephonyFlowRegistrationID);
                                break;
                            case "api":
                                context.Location = context.ResolveLocation("~/RunService");
                                context.AddToQueryString("componentRegistrationId", telephonyFlowRegistrationID);
                                break;
                            case "viewapi":
                                context.Location = context.ResolveLocation("~/H/Action/ViewIntegrationDetails");
                                context.AddToQueryString("componentRegistrationId", telephonyFlowRegistrationID);
                                // Only viewapi removes the original parameter after copying its
                                // value.
                                context.RemoveInQueryString(TELEPHONY_FLOW_ID_PARAM_NAME);
                                break;
                            default:
                                // Any unrecognised action falls through to running the flow;
                                // renaming the key passes the same value on as flowId.
                                context.Location = context.ResolveLocation("~/SL/FlowRun.aspx");
                                context.ReplaceKeyInQueryString(TELEPHONY_FLOW_ID_PARAM_NAME, "flowId");
                                break;
                        }
                    }
                    else
                    {
                        context.Location = context.ResolveLocation("~/SL/FlowRun.aspx");
                        context.ReplaceKeyInQueryString(TELEPHONY_FLOW_ID_PARAM_NAME, "flowId");
                    }

                    return true;
                }
            }
            // A non-root location or a missing parameter returns false and leaves the context
            // untouched.
            return false;
        }
    }
}
