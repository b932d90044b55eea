using DecisionsFramework;
using RenriZa.RewriteURL;
using RenriZa.RewriteURL.Rules;

namespace Decisions.Web.Mvc.Host.WebHost.RewriteURL.Rules
{
    /// <summary>
    /// Runs on every request but never matches; its only effect is clearing the tenant cache when
    /// the key is present.
    /// </summary>
    public class ClearInstanceNameCache : IStartupRewriteRule
    {
        private Log log = new Log("ClearInstanceNameCache");

        private readonly string MAGIC_KEY_CLEAR_INSTANCE_NAMES = "DECISIONS_CLEAR_REWRITE_CACHE_INTERNAL";
        public string Name => "ClearInstanceNameCache";

        public int Order => 0;

        public Processing GetProcessingInstruction(RewriteContext context)
        {
            // Continue lets later rules run whatever IsMatch returned.
            return Processing.Continue;
        }

        public bool IsMatch(RewriteContext context)
        {
            // Whenever we add a new tenant, we can't rely on the normal
            // postbuild to clear the rewrite cache, as the new instance is in another appdomain.
            // So, when the Rehome/Tenant Admin adds a new tenant, it requests the designer with a
            // special query parameter which triggers a re-evaluation of the rewrite cache.
            if (context.ContainsKeyInQueryString(MAGIC_KEY_CLEAR_INSTANCE_NAMES))
            {
                log.Warn("Clearing the rewrite cache because of a tenant instance being added.");
                InstanceNameRule.ClearInstanceNameCache();
            }

            // if our rule is matched, the request should immediately 404.
            // However, if the project hasn't hit a "Clear", the rewrites will still succeed.
            // In any case, match is meaningless with regards to this rule.
            return false;
        }
    }
}
