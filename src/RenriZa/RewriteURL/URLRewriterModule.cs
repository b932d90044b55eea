using System;
using System.Web;
using System.Text.RegularExpressions;
using RenriZa.RewriteURL;
using RenriZa.RewriteURL.Config;

namespace RenriZa.RewriteURL
{
	public class URLRewriterModule : IHttpModule
	{
		DecisionsFramework.Log log = new DecisionsFramework.Log(typeof(URLRewriterModule)); 

		/// <summary>
		/// You can write any code here that you need to be executed when the
		/// module is unloaded.
		/// </summary>
		public void Dispose()
		{
		}

		/// <summary>
		/// Create an entry in web.config <httpModules> for your assembly 
		/// </summary>
		/// <param name="app"></param>
		public virtual void Init(HttpApplication app)
		{
			// AuthorizeRequest comes after AuthenticateRequest, so authentication sees the
			// original URL.
			app.AuthorizeRequest += new EventHandler(URLRewriterModule_AuthorizeRequest);
		}

		/// <summary>
		/// Add an additional event handlers in subclasses
		/// </summary>
		/// <param name="o"></param>
		/// <param name="e"></param>
		protected virtual void URLRewriterModule_AuthorizeRequest(object sender, EventArgs e)
		{
			HttpApplication app = (HttpApplication)sender;
			Rewrite(app.Request.Path, app);
		}


		/// <summary>
		/// Loads the rewriterRules from the configuration and inspects the HttpRequest's URL
		/// to see if we should Rewrite the request to another URL.
		/// </summary>
		internal static void Rewrite()
		{
            // Needs HttpContext.Current; the new module instance exists only to reach the instance
            // method.
            new URLRewriterModule().Rewrite(HttpContext.Current.Request.Path, HttpContext.Current.ApplicationInstance);
		}
		private void Rewrite(string requestedPath, HttpApplication app)
		{
			RewriterRuleCollection rules = RewriterRuleConfiguration.GetConfig().Rules;
			for(int i = 0; i < rules.Count; i++) 
			{
				// Each rule is anchored and its leading ~ resolved; for example, app path /app
				// turns ~/(.*)\.aspx into ^/app/(.*)\.aspx$.
				string lookFor = "^" + RewriterUtils.ResolveUrl(app.Context.Request.ApplicationPath, rules[i].LookFor) + "$";
				Regex lookForRegex = new Regex(lookFor, RegexOptions.IgnoreCase);
				if(lookForRegex.IsMatch(requestedPath)) 
				{
                    // Replace fills in the $n groups from the match, then any ~ in the result is
                    // resolved against the app path.
                    string sendToUrl = RewriterUtils.ResolveUrl(app.Context.Request.ApplicationPath, lookForRegex.Replace(requestedPath, rules[i].SendTo));
					log.LogInfo(this, "Rewriting URL to " + sendToUrl);
					RewriterUtils.RewriteUrl(app.Context, sendToUrl);
					// Only the first matching rule is applied.
					break;
				}
			}
		}
	}
}
