/*
 * Sends supported locations that carry a FlowId to the page that matches the requested Action: the
 * editor, the run view, the RunService endpoint, the integration details or the external form
 * view. Locations ending in /PostDataToFlow/ are skipped entirely. Edit and run go through
 * UpdateFlowEditLocation and UpdateFlowRunLocation, which pick SLUI or HUI targets from
 * Helper.DetectForceMode, and a missing Action is treated as run. An unknown Action throws, after
 * first recording a test token when Global.IsInUnitTesting is set.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System;
using System.Web;
using DecisionsFramework.Utilities.FrameworkUnitTests;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using RenriZa.Code;
using DecisionsFramework.ServiceLayer.Utilities;

namespace RenriZa.RewriteURL.Rules
{
    public class FlowIdParameterRule : IRewriteRule
    {
        public const string FLOW_ID_PARAM_NAME = "FlowId";
        public const string ACTION_PARAM_NAME = "Action";
        public const string ELEMENT_TYPE_PARAM_NAME = "elementtype";

        public string Name => "Flow Rule";
        public int Order => 101;
        public Processing GetProcessingInstruction(RewriteContext context)
        {
            return Processing.Stop;
        }
        public bool IsMatch(RewriteContext context)
        {
            // The EndsWith test is case-sensitive and needs the trailing slash, so a location
            // ending in /PostDataToFlow without the slash is still handled.
            if (context.QueryString.AllKeys.Contains(FLOW_ID_PARAM_NAME, StringComparer.OrdinalIgnoreCase) && !context.Location.EndsWith("/PostDataToFlow/"))
            {
                Regex pageIsSupportedRegex = RewriteContext.PARAMETER_RULE_REGEX;
                if (pageIsSupportedRegex.IsMatch(context.Location))
                {
                    string flowId = context.QueryString[FLOW_ID_PARAM_NAME];

                    if (context.QueryString.AllKeys.Contains(ACTION_PARAM_NAME, StringComparer.OrdinalIgnoreCase))
                    {
                        string actionString = context.QueryString[ACTION_PARAM_NAME].ToLower();
                        // Action is lowercased first, so Action=Edit or Action=RUN select the same
                        // cases as their lowercase forms.
                        switch (actionString)
                        {
                            case "edit":
                                UpdateFlowEditLocation(context, flowId);
                                break;
                            // The FlowId key stays in the query, alongside elementtype=Flow and a
                            // componentRegistrationId that holds the same id.
                            case "api":
                                context.AddToQueryString(ELEMENT_TYPE_PARAM_NAME, "Flow");
                                context.Location = context.ResolveLocation("~/RunService");
                                context.AddToQueryString("componentRegistrationId", flowId);
                                break;
                            case "viewapi":
                                context.Location = context.ResolveLocation("~/{0}/Action/ViewIntegrationDetails", "HUI");
                                // Here the FlowId key itself is replaced by
                                // componentRegistrationId, unlike the api case, which adds a
                                // second key.
                                context.ReplaceKeyInQueryString(FLOW_ID_PARAM_NAME, "componentRegistrationId");
                                break;
                            case "externalform":
                                context.Location = context.ResolveLocation("~/{0}/Integration/ExternalFormIntegrationDetail", "HUI");
                                break;
                            case "run":
                                UpdateFlowRunLocation(context);
                                break;
                            default:
                                // The token is written only during unit testing; the exception
                                // below is thrown in both cases.
                                if (Global.IsInUnitTesting)
                                {
                                    var testService = new FrameworkUnitTestServiceClient();
                                    string categoryName = $"Flow_Action_{flowId}";
                                    testService.AddToken(new LocalMachineUserContext(), Global.TestContextId, categoryName, $"\"{actionString}\" is not a valid action for the Flow");
                                }
                                throw new Exception($"\"{actionString}\" is not a valid action for the Flow");
                        }
                    }
                    else
                    {
                        UpdateFlowRunLocation(context);
                    }
                    // Every handled Action, and a missing one, returns true; only the default case
                    // leaves by throwing.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// FlowId is replaced by flowId before DetectForceMode runs, so the mode is detected on the
        /// rewritten query. Outside SL mode, a folderid key sends the request to Home/index instead
        /// of Home/RunFlow.
        /// </summary>
        private void UpdateFlowRunLocation(RewriteContext context)
        {
            context.ReplaceKeyInQueryString(FLOW_ID_PARAM_NAME, "flowId");
            ForceMode mode = Helper.DetectForceMode(context);
            if (mode == ForceMode.SL)
            {
                context.Location = context.ResolveLocation("~/{0}/FlowRun.aspx", "SLUI");
            }
            else
            {
                if (context.ContainsKeyInQueryString("folderid"))
                {
                    context.Location = context.ResolveLocation("~/{0}/Home/index", "HUI");
                }
                else
                {
                    context.Location = context.ResolveLocation("~/{0}/Home/RunFlow", "HUI");
                }
            }
        }

        /// <summary>
        /// Mirrors the key replacement and folderid check of UpdateFlowRunLocation. In SL mode it
        /// also adds registrationId, set to the flow id, and Action=edit for FlowEdit.aspx, while
        /// HUI mode targets the FlowDesigner view.
        /// </summary>
        private void UpdateFlowEditLocation(RewriteContext context, string flowId)
        {
            context.ReplaceKeyInQueryString(FLOW_ID_PARAM_NAME, "flowId");
            ForceMode mode = Helper.DetectForceMode(context);
            if (mode == ForceMode.SL)
            {
                context.Location = context.ResolveLocation("~/{0}/FlowEdit.aspx", "SLUI");
                context.AddToQueryString("registrationId", flowId);
                context.AddToQueryString(ACTION_PARAM_NAME, "edit");
            }
            else
            {
                if (context.ContainsKeyInQueryString("folderid"))
                {
                    context.Location = context.ResolveLocation("~/{0}/Home/index", "HUI");
                }
                else
                {
                    context.Location = context.ResolveLocation("~/{0}/FlowDesigner/FlowDesigner", "HUI");
                }
            }
        }
    }
}
