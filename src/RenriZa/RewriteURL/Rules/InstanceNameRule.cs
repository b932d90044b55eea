/*
 * Recognises an instance name segment after the application base, records it as the InstanceName
 * query value and removes that segment from the path. The regex of allowed names is built once
 * from the server configuration. It is cached in a static field until ClearInstanceNameCache
 * resets it. GetProcessingInstruction always returns Continue.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using RenriZa.ServerConfiguration;

namespace RenriZa.RewriteURL.Rules {
    public class InstanceNameRule: IRewriteRule {
        public const string INSTANCE_NAME_PARAMETER = "InstanceName";

        /// <summary>
        /// Shared by every instance of the rule; null means the regex has not been built yet, or
        /// the server configuration was unavailable on the last attempt.
        /// </summary>
        private static Regex instanceNameRegex = null;
        public static Regex GetInstanceNameRegex() {
            // When GetServerConfiguration returns null the field stays null and the next call
            // tries again.
            if (instanceNameRegex == null) {
                //get instance name
                var sconfig = ServerConfigurationClient.GetServerConfiguration(false, false);
                if (sconfig != null) {
                    List<string> regexMathes = new List<string>();
                    regexMathes.Add(sconfig.DefaultInstanceName);
                    if (sconfig.IsMultiInstances) {
                        regexMathes.AddRange(sconfig.InstanceNames);
                    }

                    // Example: names "Main" and "Test" give (\bMain\b|\bTest\b), so a name matches
                    // only as a whole word.
                    string instanceNameRegexStr = string.Format(@"(\b{0}\b)", string.Join(@"\b|\b", regexMathes.ToArray()));
                    string regexPattern = RewriteContext.APPLICATION_BASE_PATTERN + instanceNameRegexStr + @"(.*)?$";
                    instanceNameRegex = new Regex(regexPattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
                }
            }
            return instanceNameRegex;
        }

        public string Name {
            get { return "Instance Name Rule"; }
        }

        public int Order
        {
            get { return 10; }
        }
        
        public Processing GetProcessingInstruction(RewriteContext context) {
            return Processing.Continue;
        }
        
        public bool IsMatch(RewriteContext context) {
            Regex regex = GetInstanceNameRegex();
            if (regex != null && regex.IsMatch(context.Location)) {
                var m = regex.Match(context.Location);
                // The first capture group holds the matched instance name.
                string instanceName = m.Groups[1].Value;

                // reset or add the instance name to querystring
                if (context.ContainsKeyInQueryString(INSTANCE_NAME_PARAMETER)) {
                    // Removing the key first leaves a single InstanceName value, the one taken
                    // from the path.
                    context.RemoveInQueryString(INSTANCE_NAME_PARAMETER);
                }
                context.AddToQueryString(INSTANCE_NAME_PARAMETER, instanceName);

                // update the url
                if (context.Location.EndsWith(instanceName, StringComparison.OrdinalIgnoreCase)) {
                    // it is instancename node in URL: 'http://localhost/DecisionsStudio/InstanceID'
                    context.Location = context.ResolveLocation("~/"); // decisions root
                }
                else {
                    // Escaped so the literal "/name/" is matched; the count argument 1 replaces
                    // only the first occurrence, e.g. "/app/Main/Home" becomes "/app/Home".
                    var instanceSegmentRegex = new Regex(Regex.Escape(string.Format("/{0}/", instanceName)));
                    context.Location = instanceSegmentRegex.Replace(context.Location, "/", 1);
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Call this after instance names change so the next GetInstanceNameRegex rebuilds the
        /// pattern.
        /// </summary>
        public static void ClearInstanceNameCache() {
            instanceNameRegex = null;
        }
    }
}
