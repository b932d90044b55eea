/*
 * Rewrite rule for a TruthTablePath query parameter. When the parameter is present and the
 * location matches the shared parameter regex, Helper resolves the path to a registration id. The
 * parameter is then replaced with TruthTableId, the key TruthTableIdParameterRule reads. IsMatch
 * always returns false and processing continues, so the change happens only as a side effect.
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
    public class TruthTablePathParameterRule : IRewriteRule
    {
        private const string TRUTH_TABLE_PATH_PARAM_NAME = "TruthTablePath";

        public string Name
        {
            get { return "Truth Table Path Rule"; }
        }

        public int Order
        {
            get { return 105; }
        }

        public Processing GetProcessingInstruction(RewriteContext context)
        {
            return Processing.Continue;
        }

        public bool IsMatch(RewriteContext context)
        {
            if (context.QueryString.AllKeys.Contains(TRUTH_TABLE_PATH_PARAM_NAME, StringComparer.OrdinalIgnoreCase))
            {
                Regex regex = RewriteContext.PARAMETER_RULE_REGEX;
                if (regex.IsMatch(context.Location))
                {
                    //Parameter Found
                    string path = context.QueryString[TRUTH_TABLE_PATH_PARAM_NAME];
                    string id = Helper.GetElementRegistrationID(path);
                    // If no id is found the query string is left as it was, and no TruthTableId
                    // key is added by this rule.
                    if (!string.IsNullOrEmpty(id))
                    {
                        //Change All Param to TruthTableId
                        context.RemoveInQueryString(TRUTH_TABLE_PATH_PARAM_NAME);
                        context.AddToQueryString("TruthTableId", id);
                    }
                }
            }

            return false;
        }


    }
}
