using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace RenriZa.RewriteURL.Rules
{
	/// <summary>
	/// Sends the site root to the SLUI folder when InstallSilverlight=true is given, with case
	/// ignored. Any other value, or no value, does not match.
	/// </summary>
	public class InstallSilverlightParameterRule : IRewriteRule
	{
		public const string INSTALL_SILVERLIGHT_PARAMETER_NAME = "InstallSilverlight";

		public string Name
		{
			get { return "Install Silverlight Rule"; }
		}

		public int Order
		{
			get { return 90; }
		}

		public Processing GetProcessingInstruction(RewriteContext context)
		{
			return Processing.Stop;
		}

		public bool IsMatch(RewriteContext context)
		{
			// the two line check for an empty location is because
			// for some reason the Context.Request.Path is not empty but with a '/'
			// so the match regex won't catch it. ValidateRequest removes that last '/'

			// match "/site??InstallSilverlight=true"
			var matchRegex = context.ResolveLocation("^~/?$");
			var regex = new Regex(matchRegex, RegexOptions.IgnoreCase);
			if (regex.IsMatch(context.Location))
			{
				// check if the install silverlight parameter exist in the query string, if so redirect
				// to the slui::silverlight install page
				if (context.QueryString.AllKeys.Contains(INSTALL_SILVERLIGHT_PARAMETER_NAME, StringComparer.OrdinalIgnoreCase))
				{
					// check if ITS true, otherwise return false
					if (context.QueryString[INSTALL_SILVERLIGHT_PARAMETER_NAME].Equals("true", StringComparison.InvariantCultureIgnoreCase))
					{
						// set url
						context.Location = context.ResolveLocation("~/{0}/", "SLUI");
						return true;
					}
				}
			}

			return false;
		}
	}
}
