/*
 * Maps raw URLs of the form .../<instance>/Help/<service>/<method> and
 * .../<instance>/Help/<service> to the service help pages in the HUI area. The service and method
 * names are passed on as query parameters. Instance names come from the server configuration, so
 * only configured instances are recognised. A match returns true and processing stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using RenriZa.ServerConfiguration;

namespace RenriZa.RewriteURL.Rules
{
    public class ServiceHelpURLRule : IRewriteRule
    {
        private static Regex huiRegex = new Regex("/HUI", RegexOptions.IgnoreCase);
        public string Name
        {
            get { return "Service Help Rule"; }
        }

        public int Order
        {
            get { return 100; }
        }

        public Processing GetProcessingInstruction(RewriteContext context)
        {
            return Processing.Stop;
        }

        public bool IsMatch(RewriteContext context)
        {
            // Only raw URLs containing /Help/ are considered, and locations that already match
            // /HUI (case-insensitive) are left alone.
            string raw_url = context.RawUrl;
            // Turns it into the equivalent of hybrid UI mode
            if (raw_url.Contains("/Help/") && !huiRegex.IsMatch(context.Location))
            {
                //Go get the ServerConfiguration
                ServerConfiguration.ServerConfiguration conf = ServerConfigurationClient.GetServerConfiguration(false, false);
                // A null configuration skips the rule and returns false.
                if (conf != null)
                {
                    //Make instance name list
                    var instanceNames = new List<string>();
                    instanceNames.Add(conf.DefaultInstanceName);
                    // The default instance is always listed; the other instance names are added
                    // only in multi-instance mode.
                    if (conf.IsMultiInstances)
                    {
                        instanceNames.AddRange(conf.InstanceNames);
                    }
                    //Regex already resolves to Hybrid UI - so we will match inner service instance logic
                    string instancepattern = string.Format("({0})", string.Join("|", instanceNames.ToArray()));
                    // Groups: 1 is everything before the instance, 2 the instance, 3 the service,
                    // 4 the method. Example: /app/Primary/Help/AccountService/Login with instance
                    // Primary gives service AccountService and method Login. The (.*) groups are
                    // greedy, so /Help/A/B/C gives service A/B and method C, and /Help/A/ matches
                    // with an empty method.
                    string r_pattren = "^(.*)/" + instancepattern + "/Help/(.*)/(.*)";
                    Regex regex = new Regex(r_pattren, RegexOptions.IgnoreCase);
                    if (regex.IsMatch(raw_url))
                    {
                        Match match = regex.Match(raw_url);
                        string instanceName = match.Groups[2].Value;
                        string serviceName = match.Groups[3].Value;
                        string methodName = match.Groups[4].Value;
                        context.QueryString.Add("serviceName", serviceName);
                        context.QueryString.Add("methodName", methodName);
                        context.Location = context.ResolveLocation("~/{0}/{1}/ServiceHelp/MethodInfo", instanceName, "HUI");
                        return true;
                    }
                    // Tried only when the first pattern fails, i.e. no slash follows the service
                    // name, so everything after /Help/ becomes serviceName for the method list
                    // page.
                    r_pattren = "^(.*)/" + instancepattern + "/Help/(.*)"; //Add Catch all to route help to method list
                    regex = new Regex(r_pattren, RegexOptions.IgnoreCase);
                    if (regex.IsMatch(raw_url))
                    {
                        Match match = regex.Match(raw_url);
                        string instanceName = match.Groups[2].Value;
                        string serviceName = match.Groups[3].Value;
                        context.QueryString.Add("serviceName", serviceName);
                        context.Location = context.ResolveLocation("~/{0}/{1}/ServiceHelp/MethodInfos", instanceName, "HUI");
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
