/*
 * Sends supported locations that carry a parseable ChangePassword flag together with a UserEmail
 * key to ChangePassword.aspx, resolved without the HUI/SLUI argument the other rules pass.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System;
using System.Web;

namespace RenriZa.RewriteURL.Rules
{
    public class ChangePasswordParameterRule : IRewriteRule
    {

        const string CHANGE_PASSWORD_PARAM_NAME = "ChangePassword";
        const string USER_EMAIL_PARAM_NAME = "UserEmail";

        public string Name => "Change Password Rule";
        public int Order => 110;
        public Processing GetProcessingInstruction(RewriteContext context)
        {
            return Processing.Stop;
        }
        public bool IsMatch(RewriteContext context)
        {
            Regex pageIsSupportedRegex = RewriteContext.PARAMETER_RULE_REGEX;
            if (context.QueryString.AllKeys.Contains(CHANGE_PASSWORD_PARAM_NAME, StringComparer.OrdinalIgnoreCase) && pageIsSupportedRegex.IsMatch(context.Location))
            {
                bool changePassword;
                // Only parseability matters: ChangePassword=false matches just as true does, while
                // "yes" or an empty value fails TryParse and the rule returns false.
                if (bool.TryParse(context.QueryString[CHANGE_PASSWORD_PARAM_NAME], out changePassword))
                {
                    // The value of UserEmail is not read; the key only has to be present.
                    if (context.QueryString.AllKeys.Contains(USER_EMAIL_PARAM_NAME, StringComparer.OrdinalIgnoreCase))
                    {

                        context.Location = context.ResolveLocation("~/ChangePassword.aspx");
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
