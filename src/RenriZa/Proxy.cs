/*
 * Maps a request's file name to a designer or entity page and transfers the request there on the
 * server. The constructor fills a fixed table of element type and action pairs. ProcessRequest
 * lowercases the file name and takes the first row whose element type is a prefix and whose action
 * is the rest of the name. It stores the pair and the requested theme in HttpContext.Items, then
 * transfers. The report designer name takes its action from the request instead, and an unmatched
 * name ends with a 404.
 */
namespace RenriZa
{
	using System;
	using System.Web;
	using System.Web.SessionState;
	using System.Collections.Generic;
	using System.IO;

	public sealed class Proxy : IHttpHandler, IRequiresSessionState
	{
		/// <summary>
		/// One row of the lookup table: the element type and action that make up a file name, and
		/// the page that serves them.
		/// </summary>
		private sealed class ProxyInfo
		{
			public string ElementType;
			public string Action;
			public string Url;
		}
		/// <summary>
		/// Report Designer is a different type of proxy than the rest, this helps differentiate it in code.
		/// </summary>
		public const string Report_Designer = "ReportDesigner";
		internal const string ELEMENT_TYPE_KEY = "elementType";
		internal const string ACTION_KEY = "action";
		internal const string THEME_KEY = "theme";
		private List<ProxyInfo> pages;

		public Proxy()
		{
			this.pages = new List<ProxyInfo>();
			this.pages.Add(new ProxyInfo { ElementType = "form", Action = "edit", Url = "Designer.aspx" });
			this.pages.Add(new ProxyInfo { ElementType = "form", Action = "view", Url = "Designer.aspx" });
			this.pages.Add(new ProxyInfo { ElementType = "form", Action = "preview", Url = "Designer.aspx" });
			this.pages.Add(new ProxyInfo { ElementType = "page", Action = "edit", Url = "Designer.aspx" });
			this.pages.Add(new ProxyInfo { ElementType = "page", Action = "view", Url = "Designer.aspx" });
			this.pages.Add(new ProxyInfo { ElementType = "page", Action = "preview", Url = "Designer.aspx" });
			this.pages.Add(new ProxyInfo { ElementType = "entity", Action = "edit", Url = "Entity.aspx" });
			// The element type here is the value of ACTION_KEY, so a file named "actionrun"
			// matches this row.
			this.pages.Add(new ProxyInfo { ElementType = Proxy.ACTION_KEY, Action = "run", Url = "Entity.aspx" });
			this.pages.Add(new ProxyInfo { ElementType = "flow", Action = "edit", Url = "Designer.aspx" });
			this.pages.Add(new ProxyInfo { ElementType = "flow", Action = "run", Url = "Designer.aspx" });
			this.pages.Add(new ProxyInfo { ElementType = "rule", Action = "edit", Url = "Designer.aspx" });
			this.pages.Add(new ProxyInfo { ElementType = "rule", Action = "run", Url = "Designer.aspx" });
			this.pages.Add(new ProxyInfo { ElementType = "assignment", Action = "run", Url = "Designer.aspx" });
			this.pages.Add(new ProxyInfo { ElementType = "report", Action = "run", Url = "Designer.aspx" });
		}

		/// <summary>
		/// Builds a new object on every read; only its fixed values are used, for the name check
		/// and the transfer target.
		/// </summary>
		private static ProxyInfo ReportDesignerProxy
		{
			get
			{
				return new ProxyInfo
				{
					ElementType = Proxy.Report_Designer,
					Action = "edit",
					Url = "Designer.aspx"
				};
			}
		}

		#region IHttpHandler Members

		/// <summary>
		/// Returning true lets one instance serve many requests; the table is only read once the
		/// constructor has filled it.
		/// </summary>
		public bool IsReusable
		{
			get { return true; }
		}

		public void ProcessRequest(HttpContext context)
		{
			ProxyInfo matchingproxy = null;
			var fileName = Path.GetFileNameWithoutExtension(context.Request.FilePath).ToLower();
			foreach (var proxy in this.pages)
			{
				// Example: "/FormEdit.aspx" gives "formedit", which starts with "form" and leaves
				// "edit", so the first row matches; the action comparison is case-sensitive, but
				// the name is already lowercase.
				if (fileName.StartsWith(proxy.ElementType, StringComparison.OrdinalIgnoreCase) && fileName.Substring(proxy.ElementType.Length) == proxy.Action)
				{
					matchingproxy = proxy;
					break;
				}
				else if (String.Equals(Proxy.ReportDesignerProxy.ElementType, fileName, StringComparison.OrdinalIgnoreCase))
				{
					// Reached whenever the current row fails, so a name equal to "ReportDesigner"
					// in any case transfers at once; unlike the table rows, the action comes from
					// the request.
					context.Items.Add(Proxy.ELEMENT_TYPE_KEY, Proxy.ReportDesignerProxy.ElementType);
					context.Items.Add(Proxy.ACTION_KEY, context.Request[Proxy.ACTION_KEY]);
					context.Items.Add(Proxy.THEME_KEY, context.Request[Proxy.THEME_KEY]);
					context.Server.Transfer(Proxy.ReportDesignerProxy.Url, true);
					return;
				}
			}
			if (matchingproxy == null)
			{
				context.Response.StatusCode = 404;
				context.Response.StatusDescription = "Invalid call context.";
				context.Response.End();
			}
			else
			{
				context.Items.Add(Proxy.ELEMENT_TYPE_KEY, matchingproxy.ElementType);
				context.Items.Add(Proxy.ACTION_KEY, matchingproxy.Action);
				context.Items.Add(Proxy.THEME_KEY, context.Request[Proxy.THEME_KEY]);
				// Passing true keeps the form and query string, and the Items set above reach the
				// target page because the transfer stays in the same HttpContext.
				context.Server.Transfer(matchingproxy.Url, true);
			}
		}

		#endregion
	}
}
