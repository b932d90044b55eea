/*
 * Turns a designerId query key into the type-specific id key for the element it points to, leaving
 * the value unchanged. Helper.GetElementTypesForDesignerId supplies the candidate element types.
 * The first of Flow, Report, Page, BusinessRule and TruthTable found in that list decides the new
 * key name. Only the query string changes: the location is left alone, and
 * GetProcessingInstruction returns Continue rather than Stop.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;

namespace RenriZa.RewriteURL.Rules
{
    public class DesignerIdParameterRule : IRewriteRule
    {
        public const string DESIGNER_ID_PARAM_NAME = "designerId";
        public string Name => "Designer ID Rule";
        public int Order => 80;
        public Processing GetProcessingInstruction(RewriteContext context)
        {
            return Processing.Continue;
        }
        public bool IsMatch(RewriteContext context)
        {
            if (context.QueryString.AllKeys.Contains(DESIGNER_ID_PARAM_NAME, StringComparer.OrdinalIgnoreCase))
            {
                Regex pageIsSupportedRegex = RewriteContext.PARAMETER_RULE_REGEX;
                // Without a supported location, the key stays as designerId.
                if (pageIsSupportedRegex.IsMatch(context.Location))
                {

                    string designerId = context.QueryString[DESIGNER_ID_PARAM_NAME];
                    ElementType[] matchingElements = Helper.GetElementTypesForDesignerId(designerId);
                    // A null list, or one holding none of the five types, leaves designerId in
                    // place and returns false.
                    if (matchingElements != null)
                    {
                        // The checks run in this order, so a list holding both Page and Flow
                        // yields FlowId, which is the key FlowIdParameterRule looks for.
                        if (matchingElements.Contains(ElementType.Flow))
                        {
                            context.ReplaceKeyInQueryString(DESIGNER_ID_PARAM_NAME, "FlowId");
                            return true;
                        }
                        if (matchingElements.Contains(ElementType.Report))
                        {
                            context.ReplaceKeyInQueryString(DESIGNER_ID_PARAM_NAME, "ReportId");
                            return true;
                        }
                        if (matchingElements.Contains(ElementType.Page))
                        {
                            context.ReplaceKeyInQueryString(DESIGNER_ID_PARAM_NAME, "PageId");
                            return true;
                        }
                        if (matchingElements.Contains(ElementType.BusinessRule))
                        {
                            context.ReplaceKeyInQueryString(DESIGNER_ID_PARAM_NAME, "RuleId");
                            return true;
                        }
                        if (matchingElements.Contains(ElementType.TruthTable))
                        {
                            context.ReplaceKeyInQueryString(DESIGNER_ID_PARAM_NAME, "TruthTableId");
                            return true;
                        }
                    }
                }

            }
            return false;
        }
    }
}
