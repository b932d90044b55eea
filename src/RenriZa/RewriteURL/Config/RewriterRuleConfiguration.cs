using System;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Serialization;
using RenriZa.ServerConfiguration;

namespace RenriZa.RewriteURL.Config
{
    [Serializable()]
    [System.Xml.Serialization.XmlRootAttribute("RewriterConfig")]
	public class RewriterRuleConfiguration
	{
        /// <summary>
        /// Instance names are at least five word characters or dots; for example, "acme.prod"
        /// matches and "abc" does not.
        /// </summary>
        public const string INSTANCE_NAME_REGEX_GROUP = @"([\w\.]{5,})";
		private RewriterRuleCollection rules;

		/// <summary>
		/// Built on first use and cached under "RewriterURLConfig". If the cache evicts it, the
		/// next call rebuilds it from the server configuration.
		/// </summary>
		public static RewriterRuleConfiguration GetConfig()
		{
			///E - this appears to be a singleton pattern on being able to get the config object anywhere in the app
			if (HttpContext.Current.Cache["RewriterURLConfig"] == null)
			{
				RewriterRuleCollection col = new RewriterRuleCollection();

				///E - Do this if Multi instances is turned on, because it's likely a SaaS server and we need a slightly different URL structure

				bool isMultiInstances = false;
				// A null configuration counts as single-instance, which leaves the rule list empty
				// so no URL is rewritten.
				RenriZa.ServerConfiguration.ServerConfiguration srv = ServerConfigurationClient.GetServerConfiguration(true, false);
				if (srv != null) isMultiInstances = srv.IsMultiInstances;
				if (isMultiInstances)
				{
					// Order matters because the module stops at the first matching rule. For
					// example, ~/acme.prod/Login.aspx becomes ~/Login.aspx?InstanceName=acme.prod.
					col.Add(new RewriterRule(){ LookFor = @"~/" + INSTANCE_NAME_REGEX_GROUP + @"/(.*)\.aspx.*", SendTo = "~/$2.aspx?InstanceName=$1"});
					// For example, ~/acme.prod/RunService/x/y becomes
					// ~/RunService/x/y?InstanceName=acme.prod.
					col.Add(new RewriterRule(){ LookFor = @"~/" + INSTANCE_NAME_REGEX_GROUP + @"/(RunService|PostDataToFlow)/(.*)", SendTo = "~/$2/$3?InstanceName=$1"});
					// Matches only the bare instance root with its trailing slash, because the
					// module anchors each pattern with ^ and $.
					col.Add(new RewriterRule(){ LookFor = @"~/" + INSTANCE_NAME_REGEX_GROUP + @"/", SendTo = "~/default.aspx?InstanceName=$1"});
				}

				RewriterRuleConfiguration config = new RewriterRuleConfiguration() { Rules = col };
				HttpContext.Current.Cache.Insert("RewriterURLConfig", config);
			}
			return HttpContext.Current.Cache["RewriterURLConfig"] as RewriterRuleConfiguration;
		}
        /// <summary>
        /// The group of rules to apply to HttpRequests.
        /// </summary>
        public RewriterRuleCollection Rules
        {
            get
            {
                return rules;
            }
            set
            {
                rules = value;
            }
        }
    }

    /// <summary>
    /// An individual rule that defines a URL to look for and what it should be rewritten to.
    /// </summary>
    [Serializable()]
    public class RewriterRule
    {
        private string lookFor;
        private string sendTo;

        /// <summary>
        /// The URL to look for. Must be in regex format.
        /// </summary>
        public string LookFor
        {
            get
            {
                return lookFor;
            }
            set
            {
                lookFor = value;
            }
        }

        /// <summary>
        /// The URL to send the request to. Can contain groups defined in "lookFor".
        /// </summary>
        /// <example>LookFor="home(.*)", SendTo="page.aspx?p1=$1"</example>
        public string SendTo
        {
            get
            {
                return sendTo;
            }
            set
            {
                sendTo = value;
            }
        }

        /// <summary>
        /// Determines if a given URL matches this lookFor statement.
        /// </summary>
        /// <param name="requestedPath">The URL of the Http Request</param>
        /// <returns>True if this URL matches the LookFor statement, false otherwise.</returns>
        public bool IsMatch(string requestedPath)
        {
            // A new Regex is built on every call, and LookFor is matched unanchored here, unlike
            // in the module.
            Regex lookForRegex = new Regex(lookFor, RegexOptions.IgnoreCase);
            return lookForRegex.IsMatch(requestedPath);
        }

        /// <summary>
        /// Gets either the complete match of the url or another group value within the URL
        /// </summary>
        /// <param name="requestedPath">The URL of the Http Request</param>
        /// <param name="number">number of the group to get the value of</param>
        /// <returns>group number specified</returns>
        public string GetGroupValue(string requestedPath, int number)
        {
            Regex lookForRegex = new Regex(lookFor, RegexOptions.IgnoreCase);
            // Group 0 is the whole match; a number above the group count returns null.
            if (lookForRegex.Match(requestedPath).Groups.Count < number) return null;
            return lookForRegex.Match(requestedPath).Groups[number].ToString();
        }
    }

    [Serializable]
    public class RewriterRuleCollection : System.Collections.Generic.List<RewriterRule>
    {
    }
}
