/*
 * Adds extension methods on HttpRequest. One builds the application's absolute root URL. The other
 * casts the current user to the Decisions principal and identity, throwing InvalidCastException
 * for any other principal.
 */
using System.Web;
using RenriZa.Code;
using DecisionsFramework.ServiceLayer.Utilities;

namespace RenriZa
{
    public static class RequestHelper
    {
        public static string GetAppAbsoluteRoot(this HttpRequest request)
        {
            return string.Format("{0}://{1}{2}{3}/", 
                request.Url.Scheme,
                request.Url.Host, 
                request.Url.Port != 80 ? ":" + request.Url.Port : string.Empty,
                request.ApplicationPath);
        }

        public static AbstractUserContext GetCurrentContext(this HttpRequest request)
        {
            var identity = (DecisionsIdentity) ((DecisionsPrincipal) HttpContext.Current.User).Identity;
            return identity.UserContext;
        }
    }
}
