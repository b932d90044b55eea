/*
 * Rewrite rule with order 12 whose IsMatch always returns false, so it never rewrites; its
 * processing instruction is Continue.
 */
namespace RenriZa.RewriteURL.Rules
{
	public class LegacyAspxPagesRule : IRewriteRule
	{
		public string Name
		{
			get { return "Legacy Aspx Pages Rule"; }
		}

		public int Order
		{
			get { return 12; }
		}

		public Processing GetProcessingInstruction(RewriteContext context)
		{
			return Processing.Continue;
		}

		public bool IsMatch(RewriteContext context)
		{
			return false;
		}
	}
}
