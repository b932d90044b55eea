/*
 * Relaxes ASP.NET request validation for the txt_login_password form field so that it is rejected
 * only when it contains a script tag; every other input goes through the default validator.
 */
using System.Web;
using System.Web.Util;

namespace Decisions.Web
{
    public class CustomRequestValidation : RequestValidator
    {
        protected override bool IsValidRequestString(HttpContext context, string value, RequestValidationSource requestValidationSource, string collectionKey, out int validationFailureIndex)
        {
            if (requestValidationSource == RequestValidationSource.Form && collectionKey == "txt_login_password")
            {
                // Lowercasing makes the match case-insensitive: for "ab<SCRIPT>" the index is 2,
                // which becomes the reported failure index.
                int scriptIndex = value.ToLower().IndexOf("<script");
                if (scriptIndex > -1)
                {
                    validationFailureIndex = scriptIndex;
                    return false;
                }

                validationFailureIndex = 0;
                return true;
            }

            return base.IsValidRequestString(context, value, requestValidationSource, collectionKey, out validationFailureIndex);
        }
    }
}
