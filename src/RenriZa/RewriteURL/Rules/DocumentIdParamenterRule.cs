/*
 * Sends any supported location that carries a DocumentId key to Document/GetDocument.aspx; this
 * rule itself does not alter the query string.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System;
using System.Web;

namespace RenriZa.RewriteURL.Rules
{
    public class DocumentIdParamenterRule : IRewriteRule
    {
        public const string DOCUMENT_ID_PARAM_NAME = "DocumentId";
        public string Name => "Document Id Parameter Rule";
        public int Order => 122;
        public Processing GetProcessingInstruction(RewriteContext context)
        {
            return Processing.Stop;
        }
        public bool IsMatch(RewriteContext context)
        {
            // The key is found case-insensitively and its value is never checked, so a DocumentId
            // with an empty value still matches.
            if (context.QueryString.AllKeys.Contains(DOCUMENT_ID_PARAM_NAME, StringComparer.OrdinalIgnoreCase))
            {
                Regex pageIsSupportedRegex = RewriteContext.PARAMETER_RULE_REGEX;
                if (pageIsSupportedRegex.IsMatch(context.Location))
                {
                    context.Location = context.ResolveLocation("~/Document/GetDocument.aspx");
                    return true;
                }
            }
            return false;
        }
    }
}
