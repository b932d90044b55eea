/*
 * Rewrite rule for a ReportPath query parameter. When the parameter is present and the location
 * matches the shared parameter regex, it resolves the path to a registration id and swaps the
 * parameter for ReportId. IsMatch always returns false, so the query-string change happens only as
 * a side effect and processing continues.
 */
using RenriZa.Repositories;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

namespace RenriZa.RewriteURL.Rules
{
    public class ReportPathParameterRule:IRewriteRule
    {
        private const string REPORT_PATH_PARAM_NAME = "ReportPath";

        public string Name
        {
            get { return "Report Path Rule"; }
        }

        public int Order
        {
            get { return 93; }
        }

        public Processing GetProcessingInstruction(RewriteContext context)
        {
            return Processing.Continue;
        }

        public bool IsMatch(RewriteContext context)
        {
            if (context.QueryString.AllKeys.Contains(REPORT_PATH_PARAM_NAME, StringComparer.OrdinalIgnoreCase))
            {
                Regex regex = RewriteContext.PARAMETER_RULE_REGEX;
                if (regex.IsMatch(context.Location))
                {
                    //Parameter Found
                    string path = context.QueryString[REPORT_PATH_PARAM_NAME];
                    string id = Helper.GetElementRegistrationID(path);
                    // If the path resolves to no id, ReportPath stays in the query string and no
                    // ReportId is added.
                    if (!string.IsNullOrEmpty(id))
                    {
                        //Change All Param to ReportID
                        context.RemoveInQueryString(REPORT_PATH_PARAM_NAME);
                        context.AddToQueryString("ReportId", id);
                    }
                }
            }

            return false;
        }


    }
}
