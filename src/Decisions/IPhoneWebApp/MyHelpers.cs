/*
 * Request and string extension helpers for building absolute URLs, reading the signed-in user's
 * context and shortening names.
 */
using System.ComponentModel.Design;
using System.Web;
using System.Web.SessionState;
using RenriZa.Code;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities;

namespace Decisions.IPhoneWebApp
{
	public static class MyHelpers
	{
		public static string GetAppAbsoluteRoot(this HttpRequest request)
		{
			return string.Format("{0}://{1}{2}{3}/", request.Url.Scheme, request.Url.Host, request.Url.Port == 80 ? string.Empty : ":" + request.Url.Port, request.ApplicationPath);
		}

		public static AbstractUserContext GetCurrentContext(this HttpRequest request)
		{
			// The context is read from HttpContext.Current's principal; the casts throw
			// InvalidCastException when that principal is not a DecisionsPrincipal.
			return ((DecisionsIdentity)((DecisionsPrincipal)HttpContext.Current.User).Identity).UserContext;
		}

		public static string ShortenName(this string name, int maxLength)
		{
			if (name.Length > maxLength)
				return name.Substring(0, maxLength - 1) + "&#8230"; //cut off text and add &hellip; at the end
			else
			{
				return name;
			}
		}
	}
}
