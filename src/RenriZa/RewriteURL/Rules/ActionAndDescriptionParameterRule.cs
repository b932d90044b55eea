/*
 * Routes requests whose query string carries both entityId and entityType to the HUI
 * ShowDescriptionAndAction page. Unlike most parameter rules, it does not test the location
 * against RewriteContext.PARAMETER_RULE_REGEX, so any location qualifies.
 */
using System;
using System.Linq;
using System.Web;

namespace RenriZa.RewriteURL.Rules
{
    internal class ActionAndDescriptionParameterRule : IRewriteRule
    {
        public const string ENTITY_ID_PARAM_NAME = "entityId";
        public const string ENTITY_TYPE_PARAM_NAME = "entityType";
        public string Name => "Action And Description Rule";
        public int Order => 99;
        public Processing GetProcessingInstruction(RewriteContext context)
        {
            return Processing.Stop;
        }

        public bool IsMatch(RewriteContext context)
        {
            // Key names are matched case-insensitively and their values are never read, so an
            // empty entityId still matches.
            if (context.QueryString.AllKeys.Contains(ENTITY_ID_PARAM_NAME, StringComparer.OrdinalIgnoreCase) && context.QueryString.AllKeys.Contains(ENTITY_TYPE_PARAM_NAME, StringComparer.OrdinalIgnoreCase))
            {
                context.Location = context.ResolveLocation("~/{0}/home/ShowDescriptionAndAction", "HUI");
                return true;
            }
            else
                return false;
        }
    }
}
