/*
 * Routes requests carrying a RuleId query parameter, on locations matching the shared parameter
 * regex, according to Action. viewapi goes to integration details, edit to the rule editor, and
 * api or a missing Action to the RunService endpoint. A matched request returns true and
 * processing stops; an unknown action throws. RulePathParameterRule adds the RuleId key this rule
 * reads.
 */
using RenriZa.Repositories;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Utilities;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using DecisionsFramework.Utilities.FrameworkUnitTests;

namespace RenriZa.RewriteURL.Rules
{
    public class RuleIdParameterRule : IRewriteRule
    {
        public const string RULE_ID_PARAM_NAME = "RuleId";
        private const string ACTION_PARAM_NAME = "Action";

        
        public string Name
        {
            get { return "Rule Rule"; }
        }

        public int Order
        {
            get { return 104; }
        }

        public Processing GetProcessingInstruction(RewriteContext context)
        {
            return Processing.Stop;
        }


        public bool IsMatch(RewriteContext context)
        {
            if (context.QueryString.AllKeys.Contains(RULE_ID_PARAM_NAME, StringComparer.OrdinalIgnoreCase))
            {
                Regex regex = RewriteContext.PARAMETER_RULE_REGEX;
                if (regex.IsMatch(context.Location))
                {
                    //Parameter Found
                    string id = context.QueryString[RULE_ID_PARAM_NAME];
                    // Action is lower-cased before the switch, so Edit and EDIT both take the edit
                    // case.
                    if (context.QueryString.AllKeys.Contains(ACTION_PARAM_NAME, StringComparer.OrdinalIgnoreCase))
                    {
                        //Action based Logic
                        var action = context.QueryString[ACTION_PARAM_NAME].ToLower();
                        switch (action)
                        {
                            case "viewapi":
                                context.Location = context.ResolveLocation("~/{0}/Action/ViewIntegrationDetails", "HUI");
                                // Replaces the RuleId key with componentRegistrationId, the name
                                // under which the details page gets the id.
                                context.ReplaceKeyInQueryString(RULE_ID_PARAM_NAME, "componentRegistrationId");
                                break;
                            case "edit":
                                UpdateRuleEditLocation(context, id);
                                break;
                            case "api":
                                // Unlike the no-Action branch, api also tags the request with
                                // elementtype=Rule.
                                context.AddToQueryString("elementtype", "Rule");
                                context.Location = context.ResolveLocation("~/RunService");
                                context.AddToQueryString("componentRegistrationId", id);
                                break;
                            default:
                                // Under unit testing the error text is also stored as a test token
                                // named Rule_Action_<id> before the throw. Example: Action=Delete
                                // with RuleId 42 stores token Rule_Action_42 with the message
                                // "delete" is not a valid action for the Rule.
                                if (Global.IsInUnitTesting)
                                {
                                    FrameworkUnitTestServiceClient testService = new FrameworkUnitTestServiceClient();
                                    string token_name = string.Format("Rule_Action_{0}", id);
                                    testService.AddToken(new LocalMachineUserContext(), Global.TestContextId, token_name, 
                                        String.Format("\"{0}\" is not a valid action for the Rule", action));
                                }
                                // Any action other than viewapi, edit and api ends the rewrite
                                // with an exception rather than falling back to RunService.
                                throw new Exception(String.Format("\"{0}\" is not a valid action for the Rule", action));
                        }
                    }
                    else
                    {
                        context.Location = context.ResolveLocation("~/RunService");
                        context.AddToQueryString("componentRegistrationId", id);
                    }
                    // Reached from every handled branch, so the rule reports a match whenever the
                    // RuleId key and the location both match.
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Renames RuleId to ruleId, then picks the editor by the detected force mode. The SL
        /// editor page receives the id again as registrationId, plus Action=edit. Any other mode
        /// goes to the HUI home page when a folderid key is present, and to the rule designer
        /// otherwise.
        /// </summary>
        private void UpdateRuleEditLocation(RewriteContext context, string ruleId) 
        {
            context.ReplaceKeyInQueryString(RULE_ID_PARAM_NAME, "ruleId");
            var mode = Helper.DetectForceMode(context);
            switch (mode)
            {
                case ForceMode.SL:
                    context.Location = context.ResolveLocation("~/{0}/RuleEdit.aspx", "SLUI");
                    context.AddToQueryString("registrationId", ruleId);
                    context.AddToQueryString(ACTION_PARAM_NAME, "edit");
                    break;
                default:
                    if (context.ContainsKeyInQueryString("folderid"))
                        context.Location = context.ResolveLocation("~/{0}/Home/index", "HUI");
                    else
                        context.Location = context.ResolveLocation("~/{0}/Home/RuleDesigner", "HUI");

                    break;
               
            }
        }
    }
}
