/*
 * Rewrite rule that turns a RulePath query parameter into RuleId. When the key is present and the
 * location matches the shared parameter regex, Helper resolves the path to a registration id and
 * the parameter is replaced. IsMatch always returns false and processing continues; the RuleId it
 * adds is the key RuleIdParameterRule looks for.
 */
using RenriZa.Repositories;
using DecisionsFramework.Design.ProcessFlow.Service.Validator;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.ServiceLayer.Actions.Common;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

namespace RenriZa.RewriteURL.Rules
{
    public class RulePathParameterRule : IRewriteRule
    {
        private const string RULE_PATH_PARAM_NAME = "RulePath";

        public string Name
        {
            get { return "Rule Path Rule"; }
        }

        public int Order
        {
            get { return 94; }
        }

        public Processing GetProcessingInstruction(RewriteContext context)
        {
            return Processing.Continue;
        }

        public bool IsMatch(RewriteContext context)
        {
            if (context.QueryString.AllKeys.Contains(RULE_PATH_PARAM_NAME, StringComparer.OrdinalIgnoreCase))
            {
                Regex regex = RewriteContext.PARAMETER_RULE_REGEX;
                if (regex.IsMatch(context.Location))
                {
                    //Parameter Found
                    string path = context.QueryString[RULE_PATH_PARAM_NAME];
                    string id = Helper.GetElementRegistrationID(path);
                    // An empty or null id leaves RulePath untouched and adds nothing.
                    if (!string.IsNullOrEmpty(id))
                    {
                        //Change All Param to RuleId
                        context.RemoveInQueryString(RULE_PATH_PARAM_NAME);
                        context.AddToQueryString("RuleId", id);
                    }
                }
            }

            return false;
        }
    }
}
