using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace RenriZa.RewriteURL.Rules
{
	/// <summary>
	/// Sends a request for the site root that has an EntityId query value to the SLUI Entity page.
	/// </summary>
	public class EntityIdParameterRule : IRewriteRule
	{
		public const string ENTITY_ID_PARAM_NAME = "EntityId";

        private const string ACTION_PARAM_NAME = "Action";

		public string Name
		{
			get { return "Entity Id Parameter Rule"; }
		}

		public int Order
		{
			// Rules are placed by this order value. This rule comes after order 90 and order 12.
			get { return 121; }
		}

		public Processing GetProcessingInstruction(RewriteContext context)
		{
			// Once this rule matches, no further rules are processed.
			return Processing.Stop;
		}

		public bool IsMatch(RewriteContext context)
		{
			// the two line check for an empty location is because
			// for some reason the Context.Request.Path is not empty but with a '/'
			// so the match regex won't catch it. ValidateRequest removes that last '/'

			// match "/site??EntityId=xxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxx"
			var matchRegex = context.ResolveLocation("^~/?$");
			var regex = new Regex(matchRegex, RegexOptions.IgnoreCase);
			if (regex.IsMatch(context.Location))
			{
				// check if the entity id parameter exist in the query string, if so modify the location
				if (context.QueryString.AllKeys.Contains(ENTITY_ID_PARAM_NAME, StringComparer.OrdinalIgnoreCase))
				{
					// set url
					context.Location = context.ResolveLocation(@"~/{0}/Entity.aspx", "SLUI");

					// notify the frontend as no need for URL rewrite
					context.AddToQueryString("elementType", "entity");

					// check if the action parameter exists, if not add an 'Edit' parameter as default
					if (!context.QueryString.AllKeys.Contains(ACTION_PARAM_NAME, StringComparer.OrdinalIgnoreCase))
					{
						context.AddToQueryString("action", "edit");
					}

					return true;
				}
			}

			return false;
		}
	}
}
