/*
 * Diagnostic page that reports which Windows user the server sees, either through the request
 * principal or through the REMOTE_USER server variable. Its two public methods only return text.
 */
using DecisionsFramework;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Security.Principal;
using System.Web.UI.WebControls;

namespace RenriZa
{
	public partial class WindowsLoginTest : System.Web.UI.Page
	{
		public string GetContextMethod()
		{
			if(Context != null)
			{
				IPrincipal principal = Context.User;
				if(principal != null)
				{
					try
					{
						// Any exception while reading the identity is returned as its full text
						// instead of being thrown.
						string username = principal.Identity.Name;
						if (String.IsNullOrEmpty(username))
						{
							return "No username found in the current context.  Please configure intranet settings.";
						}
						else
						{
							return principal.Identity.Name;
						}
					}
					catch(Exception e)
					{
						return e.ToString();
					}
				}
				else
				{
					return "Principal user is not found";
				}
			}
			else
			{
				return "Context is null";
			}
		}

		/// <summary>
		/// This function only works for classic asp authentication, not .net intranet authentication
		/// </summary>
		public string GetRemoteUserVariable()
		{
			// A missing value and an empty one both give the not-found message.
			string adUserName = Request.ServerVariables["REMOTE_USER"];
			if(String.IsNullOrEmpty(adUserName))
			{
				return "No user found in session variables";
			}
			else
				return adUserName;
		}

		protected void Page_Load(object sender, EventArgs e)
		{

		}
	}
}
