/*
 * Normalises the UI mode segment of a request path according to Helper.DetectForceMode. With no
 * forced mode the segment is removed from the path. With SL the whole path is replaced by the
 * Silverlight root, and with any other forced mode the segment is swapped for Helper.UI_HTML. For
 * a forced mode IsMatch returns true even when no replacement applied; GetProcessingInstruction
 * always returns Continue.
 */
using System;
using System.Text.RegularExpressions;

namespace RenriZa.RewriteURL.Rules {
    public class ForceParametersRule: IRewriteRule {
        /// <summary>
        /// Group 1 captures the mode code and the optional group after it takes whatever follows.
        /// </summary>
        static Regex forceParameterRegex = new Regex(RewriteContext.APPLICATION_BASE_PATTERN
                                                                + "(STUDIOH|STUDIOS|STUDIO|HUI|SL|H|NoSL|T|M)"
                                                                + "(.*)?$",
                                                                RegexOptions.IgnoreCase | RegexOptions.Compiled);
        public string Name {
            get { return "Force Parameters Rule"; }
        }

        public int Order
        {
            get { return 999; }
        }

        public Processing GetProcessingInstruction(RewriteContext context) {
            return Processing.Continue;
        }

        public bool IsMatch(RewriteContext context) {
            if (forceParameterRegex.IsMatch(context.Location)) {
                Match match = forceParameterRegex.Match(context.Location);
                string currentUIPath = match.Groups[1].Value;

                ForceMode forceMode = Helper.DetectForceMode(context);
                if (forceMode == ForceMode.None) {
                    // remove value only if the uiHostPath is a node of URL
                    if (context.Location.EndsWith(currentUIPath, StringComparison.OrdinalIgnoreCase)) {
                        // string.Replace removes every "/<code>" occurrence, e.g. "/app/HUI"
                        // becomes "/app".
                        context.Location = context.Location.Replace(string.Format("/{0}", currentUIPath), ""); // decisions root
                        return true;
                    }
                    if (context.Location.Contains(string.Format("/{0}/", currentUIPath))) {
                        // Example: "/app/HUI/Home/index" becomes "/app/Home/index".
                        context.Location = context.Location.Replace(string.Format("/{0}/",currentUIPath), "/"); // decisions root
                        return true;
                    }
                    // The code matched only the start of a longer segment, so the path is left as
                    // it is.
                    return false;
                }
                else {
                    if (forceMode == ForceMode.SL) {
                        // Anything after the mode segment is dropped; the result is just the
                        // Silverlight root.
                        context.Location = context.ResolveLocation("~/{0}/", Helper.UI_SILVERLIGHT);
                    }
                    else {
                        if (context.Location.EndsWith(currentUIPath, StringComparison.OrdinalIgnoreCase)) {
                            context.Location = context.Location.Replace(string.Format("/{0}", currentUIPath), 
                                string.Format("/{0}",Helper.UI_HTML));
                        }
                        // Swaps the segment between slashes for Helper.UI_HTML and keeps the rest
                        // of the path.
                        if (context.Location.Contains(string.Format("/{0}/", currentUIPath))) {
                            context.Location = context.Location.Replace(string.Format("/{0}/", currentUIPath),
                                string.Format("/{0}/", Helper.UI_HTML));
                        }
                    }
                    // Reached for every forced mode, whether or not either Replace changed the
                    // path.
                    return true;
                }
            }
            return false;
        }
    }
}
