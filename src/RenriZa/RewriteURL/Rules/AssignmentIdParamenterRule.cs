/*
 * Routes requests that carry an AssignmentId on a supported location to a page that runs or
 * answers the assignment. Action=respond takes priority and goes to RespondToTask.aspx. Otherwise
 * the force mode from Helper.DetectForceMode chooses between the SL pages and the HUI
 * RunAssignment view.
 */
using System.Linq;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using System;
using System.Text.RegularExpressions;
using System.Web;

namespace RenriZa.RewriteURL.Rules
{
    public class AssignmentIdParamenterRule : IRewriteRule
    {
        public const string ASSIGNMENT_ID_PARAM_NAME = "AssignmentId";
        const string ACTION_PARAM_NAME = "Action";
        const string REDIRECT_TO_SL = "RedirectToSL";
        /// <summary>
        /// The presence of this key alone, whatever its value, keeps SL mode on AssignmentRun.aspx
        /// instead of sending it through RunAssignment with RedirectToSL=true.
        /// </summary>
        const string IGNORE_REDIRECT = "ForceFormat";
        public string Name => "Assignment Id Parameter Rule";
        public int Order => 120;
        public Processing GetProcessingInstruction(RewriteContext context)
        {
            return Processing.Stop;
        }
        public bool IsMatch(RewriteContext context)
        {
            if (context.QueryString.AllKeys.Contains(ASSIGNMENT_ID_PARAM_NAME, StringComparer.OrdinalIgnoreCase))
            {
                Regex pageIsSupportedRegex = RewriteContext.PARAMETER_RULE_REGEX;
                if (pageIsSupportedRegex.IsMatch(context.Location))
                {
                    string action = string.Empty;
                    if (context.QueryString.AllKeys.Contains(ACTION_PARAM_NAME, StringComparer.OrdinalIgnoreCase))
                    {
                        // The value is lowercased here and later compared ignoring case, so
                        // Action=ViewCompleted becomes "viewcompleted" and still matches the
                        // viewCompleted branch.
                        action = context.QueryString[ACTION_PARAM_NAME].ToLower();
                        if (action.Equals("respond", StringComparison.InvariantCultureIgnoreCase))
                        {
                            context.Location = context.ResolveLocation("~/{0}/RespondToTask.aspx", "SLUI");
                            return true;
                        }
                    }
                    ForceMode mode = Helper.DetectForceMode(context);
                    if (mode == ForceMode.SL)
                    {
                        if (context.ContainsKeyInQueryString(IGNORE_REDIRECT))
                        {
                            context.Location = context.ResolveLocation("~/{0}/AssignmentRun.aspx", "SLUI");
                        }
                        else
                        {
                            context.Location = context.ResolveLocation("~/{0}/Home/RunAssignment", "HUI");
                            context.QueryString.Add(REDIRECT_TO_SL, "true");
                        }
                    }
                    else
                    {
                        // This is only reached outside SL mode, so in SL mode viewCompleted adds
                        // no actionType. When Action is absent, action stays empty and nothing is
                        // added.
                        if (action.Equals("viewCompleted", StringComparison.InvariantCultureIgnoreCase))
                        {
                            context.AddToQueryString("actionType", "viewCompleted");
                        }
                        context.Location = context.ResolveLocation("~/{0}/Home/RunAssignment", "HUI");
                    }
                    // Any supported location with an AssignmentId returns true, even when Action
                    // holds a value that no branch handles.
                    return true;
                }
            }
            return false;
        }
    }
}
