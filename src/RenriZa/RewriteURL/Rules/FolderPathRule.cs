/*
 * Maps an extension-less request path to a designer folder or element. IsMatch takes the path
 * after the application base and strips any leading UI mode segment. It skips the SLUI and HUI
 * roots and any path that is a real directory on disk, then asks Helper for a folder ID and,
 * failing that, for an element registration ID. On a hit the matched path is cut off the end of
 * context.Location and the ID is added to the query string as folderId or designerId.
 * GetProcessingInstruction returns Continue for every context.
 */
using System;
using System.Text.RegularExpressions;
using System.IO;

namespace RenriZa.RewriteURL.Rules {
    public class FolderPathRule: IRewriteRule {
        /// <summary>
        /// Group 1 is the UI mode code and group 2 the rest of the path; longer codes such as
        /// STUDIOH are listed before their prefixes so alternation takes the whole code.
        /// </summary>
        static Regex uiSpecifiedRegex = new Regex(string.Format("^{0}/(.*)", "(STUDIOH|STUDIOS|STUDIO|HUI|SL|H|NoSL|T|M)"), RegexOptions.IgnoreCase);
        static Regex FOLDER_PATH_REQUEST_REGEX = new Regex(RewriteContext.APPLICATION_BASE_PATTERN + "(.*)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        public string Name {
            get { return "Folder Path Rule"; }
        }

        public int Order
        {
            get { return 15; }
        }

        public Processing GetProcessingInstruction(RewriteContext context) {
            return Processing.Continue;
        }

        public bool IsMatch(RewriteContext context) {
            // LastIndexOf > 0 means a dot anywhere after the first character, so a path like
            // "/app/v1.2/x" also counts as having an extension, while a dot at index 0 does not.
            if (!string.IsNullOrEmpty(context.Location) && 
                context.Location.LastIndexOf(".", StringComparison.OrdinalIgnoreCase) > 0) // has file extension
                return false;

            if (FOLDER_PATH_REQUEST_REGEX.IsMatch(context.Location)) {
                var m = FOLDER_PATH_REQUEST_REGEX.Match(context.Location);

                if (m.Groups.Count > 1) {
                    var folderPath = m.Groups[1].Value;
                    if (!string.IsNullOrEmpty(folderPath)) {

                        if (uiSpecifiedRegex.IsMatch(folderPath)) {
                            // Example: "HUI/Reports/Q1" becomes "Reports/Q1"; a bare "HUI/" leaves
                            // an empty group 2 and is rejected just below.
                            folderPath = uiSpecifiedRegex.Match(folderPath).Groups[2].Value;
                        }
                        if (string.IsNullOrEmpty(folderPath)) return false;

                        if (folderPath.Trim('/').Equals("SLUI", StringComparison.InvariantCultureIgnoreCase) ||
                             folderPath.Trim('/').Equals("HUI", StringComparison.InvariantCultureIgnoreCase) )
                            return false;


                        // Reads the current HttpContext, so this rule needs a live ASP.NET
                        // request; a path that exists as a physical folder is left for normal file
                        // handling.
                        var mapFolderPath = System.Web.HttpContext.Current.Server.MapPath(context.Location);
                        if (Directory.Exists(mapFolderPath)) {
                            return false;
                        }

                        // process elementType = folder
                        string folderRegID = Helper.GetFolderIdFromFullPath(folderPath);
                        if (!string.IsNullOrEmpty(folderRegID)) {
                            // Cuts at the last occurrence of folderPath, e.g.
                            // "/app/HUI/Reports/Q1" with folderPath "Reports/Q1" leaves
                            // "/app/HUI/".
                            context.Location = context.Location.Substring(0, context.Location.LastIndexOf(folderPath, StringComparison.InvariantCultureIgnoreCase));
                            context.AddToQueryString("folderId", folderRegID);
                            return true;
                        }
                        // Tried only when the folder lookup gave null or empty.
                        string elementRegID = Helper.GetElementRegistrationID(folderPath);
                        if (!string.IsNullOrEmpty(elementRegID)) {
                            context.Location = context.Location.Substring(0, context.Location.LastIndexOf(folderPath, StringComparison.InvariantCultureIgnoreCase));
                            context.AddToQueryString("designerId", elementRegID);
                        }
                    }
                }
            }
            return false;
        }
    }
}
