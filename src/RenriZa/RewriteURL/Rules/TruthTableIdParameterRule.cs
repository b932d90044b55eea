/*
 * Routes requests carrying a TruthTableId query parameter, on locations matching the shared
 * parameter regex. Action=viewapi goes to the integration details page; everything else goes to
 * the RunService endpoint with the id as componentRegistrationId. Any matched request returns true
 * and processing stops.
 */
using RenriZa.Repositories;
using DecisionsFramework.ServiceLayer.Actions.Common;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

namespace RenriZa.RewriteURL.Rules
{
    public class TruthTableIdParameterRule : IRewriteRule
    {
        public const string TRUTH_TABLE_ID_PARAM_NAME = "TruthTableId";
        private const string ACTION_PARAM_NAME = "Action";

        public string Name
        {
            get { return "Truth Table Rule"; }
        }

        public int Order
        {
            get { return 106; }
        }

        public Processing GetProcessingInstruction(RewriteContext context)
        {
            return Processing.Stop;
        }

        public bool IsMatch(RewriteContext context)
        {
            if (context.QueryString.AllKeys.Contains(TRUTH_TABLE_ID_PARAM_NAME, StringComparer.OrdinalIgnoreCase))
            {
                Regex regex = RewriteContext.PARAMETER_RULE_REGEX;
                if (regex.IsMatch(context.Location))
                {
                    //Parameter Found
                    string id = context.QueryString[TRUTH_TABLE_ID_PARAM_NAME];
                    // Action is compared after lower-casing, so ViewApi also selects the details
                    // page.
                    if (context.QueryString.AllKeys.Contains(ACTION_PARAM_NAME, StringComparer.OrdinalIgnoreCase))
                    {
                        //Action based Logic
                        var action = context.QueryString[ACTION_PARAM_NAME].ToLower();
                        switch (action)
                        {
                            case "viewapi":
                                context.Location = context.ResolveLocation("~/{0}/Action/ViewIntegrationDetails", "HUI");
                                // Replaces the TruthTableId key with componentRegistrationId, the
                                // name under which the details page gets the id.
                                context.ReplaceKeyInQueryString(TRUTH_TABLE_ID_PARAM_NAME, "componentRegistrationId");
                                break;
                            // Unlike RuleIdParameterRule, an unknown action does not throw; it
                            // falls back to RunService exactly like a request with no Action.
                            default:
                                context.Location = context.ResolveLocation("~/RunService");
                                context.AddToQueryString("componentRegistrationId", id);
                                break;
                        }
                    }
                    else
                    {
                        //Action not defined
                        context.Location = context.ResolveLocation("~/RunService");
                        context.AddToQueryString("componentRegistrationId", id);
                    }
                    // Returned from every branch once both the key and the location match.
                    return true;
                }
            }
            return false;
        }


    }
}
