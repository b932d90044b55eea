/*
 * Routes supported locations that carry a folderId key to a folder view. Action=viewapi, in any
 * case, goes to the HUI ViewIntegrationDetails action ahead of the force-mode check. Otherwise SL
 * mode gets Default.aspx under SLUI, and other modes get the HUI root with the folder id passed as
 * an extra ResolveLocation argument.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System;
using System.Web;

namespace RenriZa.RewriteURL.Rules
{
    public class FolderIdParameterRule : IRewriteRule
    {
        /// <summary>
        /// FolderPathParameterRule writes this constant when it resolves a FolderPath.
        /// </summary>
        public const string FOLDER_ID_PARAM_NAME = "folderId";
        const string ACTION_PARAM_NAME = "Action";
        public string Name => "Folder ID Rule";
        public int Order => 100;
        public Processing GetProcessingInstruction(RewriteContext context)
        {
            return Processing.Stop;
        }
        public bool IsMatch(RewriteContext context)
        {
            if (context.QueryString.AllKeys.Contains(FOLDER_ID_PARAM_NAME, StringComparer.OrdinalIgnoreCase))
            {
                Regex pageIsSupportedRegex = RewriteContext.PARAMETER_RULE_REGEX;
                if (pageIsSupportedRegex.IsMatch(context.Location))
                {
                    if (context.QueryString.AllKeys.Contains(ACTION_PARAM_NAME, StringComparer.OrdinalIgnoreCase))
                    {
                        // Any other Action value falls through to the folder view rather than
                        // being rejected.
                        string actionString = context.QueryString[ACTION_PARAM_NAME].ToLower();
                        if (actionString.Equals("viewapi", StringComparison.InvariantCultureIgnoreCase))
                        {
                            context.Location = context.ResolveLocation("~/{0}/Action/ViewIntegrationDetails", "HUI");
                            return true;
                        }
                    }
                    string folderId = context.QueryString[FOLDER_ID_PARAM_NAME];
                    ForceMode mode = Helper.DetectForceMode(context);
                    if (mode == ForceMode.SL)
                    {
                        // The SL target does not use folderId itself, although the key stays in
                        // the query string.
                        context.Location = context.ResolveLocation("~/{0}/Default.aspx", "SLUI");
                    }
                    else
                    {
                        context.Location = context.ResolveLocation("~/{0}/", "HUI", folderId);
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
