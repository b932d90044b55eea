/*
 * Replaces a FolderPath query parameter with the folder id that Helper.GetFolderIdFromFullPath
 * resolves for it, written under the folderId key from FolderIdParameterRule. The location is not
 * changed, and GetProcessingInstruction returns Continue.
 */
using System;
using System.Linq;
using System.Web;
using System.Text.RegularExpressions;

namespace RenriZa.RewriteURL.Rules
{
    public class FolderPathParameterRule : IRewriteRule
    {
        const string FOLDER_PATH_PARAM_NAME = "FolderPath";
        public string Name => "Folder Path Parameter Rule";
        public int Order => 98;
        public Processing GetProcessingInstruction(RewriteContext context)
        {
            return Processing.Continue;
        }
        public bool IsMatch(RewriteContext context)
        {
            if (context.QueryString.AllKeys.Contains(FOLDER_PATH_PARAM_NAME, StringComparer.OrdinalIgnoreCase))
            {
                Regex pageIsSupportedRegex = RewriteContext.PARAMETER_RULE_REGEX;
                if (pageIsSupportedRegex.IsMatch(context.Location))
                {
                    // Example: a FolderPath=/Root/Reports that resolves to an id leaves the query
                    // with folderId set to that id and no FolderPath.
                    string folderPath = context.QueryString[FOLDER_PATH_PARAM_NAME];
                    string folderId = Helper.GetFolderIdFromFullPath(folderPath);
                    // An unresolved path leaves FolderPath in the query and returns false; unlike
                    // FlowPathParameterRule, it neither throws nor writes an error response.
                    if (!string.IsNullOrEmpty(folderId))
                    {
                        context.RemoveInQueryString(FOLDER_PATH_PARAM_NAME);
                        context.AddToQueryString(FolderIdParameterRule.FOLDER_ID_PARAM_NAME, folderId);
                        return true;
                    }
                    else
                        return false;
                }
            }
            return false;
        }
    }
}
