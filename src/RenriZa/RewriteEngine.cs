/*
 * Rewrites or redirects the current request's URL through pluggable rules. Rewrite runs the
 * startup rules first. For a signed-in user on a bare URL it may then redirect to add group
 * default parameters and a collapsed-tree chrome setting. After that it either redirects to strip
 * credential parameters or runs the regular rules. Rule types are found by reflection once and
 * cached in static lists shared by all instances. RewriteLocation then turns the rules' result
 * into a redirect or a server-side rewrite.
 */
namespace RenriZa
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Web;
	using RenriZa.RewriteURL;
	using DecisionsFramework;
	using DecisionsFramework.Design.Flow.CoreSteps;
	using DecisionsFramework.ServiceLayer.Services.Groups;
	using DecisionsFramework.Utilities.FrameworkUnitTests;
	using System.Collections.Specialized;
	using System;
	using System.Linq;
    using DecisionsFramework.ServiceLayer.Services.Portal;
    using DecisionsFramework.Utilities;
	using DecisionsFramework.ServiceLayer.Utilities;

	public class RewriteEngine
	{
		private Log log = new Log("RewriteEngine");

		/// <summary>
		/// Filled lazily on first use and kept for the life of the process; startup rule types are
		/// left out of this list so none runs twice.
		/// </summary>
		private static List<IRewriteRule> rules = null;
		private static List<IStartupRewriteRule> startupRules = null;

		public const string ELEMENT_REGISTRATION_ID_PARAM_NAME = "registrationId";
		public const string COMPONENT_REGISTRATION_ID_PARAM_NAME = "componentRegistrationId";

		public void Rewrite()
		{
			var context = new RewriteContext(this);

			// if we are forwarding here from a file not found, then don't even try to rewrite
			if (context.ContainsKeyInQueryString("ReturnUrl"))
				return;

			//startup rules are a different interface, and need to be run before the normal rules are,
			//they are dependent on the response in certain situations 
			if (startupRules == null)
			{
				startupRules = new List<IStartupRewriteRule>();
				// Each public type implementing IStartupRewriteRule is created through its
				// parameterless constructor.
				Type[] startup = DecisionsFramework.Utilities.TypeUtilities.FindAllPublicTypes(typeof(IStartupRewriteRule));
				foreach (Type type in startup)
				{
					startupRules.Add(Activator.CreateInstance(type) as IStartupRewriteRule);
				}
			}
			// Passing these as IRewriteRule[] relies on IStartupRewriteRule deriving from
			// IRewriteRule; they act on the context before the user and credential checks below.
			RunRewriteRules(context, startupRules.ToArray());

			DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext currentUserContext = Code.UserContextHolder.GetCurrentUserContext();
			// Only a bare URL gets defaults; after the redirect below, the query string is no
			// longer empty, so the follow-up request skips this block.
			if (currentUserContext != null && HttpContext.Current.Request.QueryString.Count == 0)
			{
				try
				{
                    var forceMode = Helper.GetForceMode(context);


                    if (!(forceMode == ForceMode.SL || forceMode == ForceMode.StudioS))
                    {
						
						GroupServiceClient groupService = new GroupServiceClient();
						var myGroups = groupService.GetMyGroups(currentUserContext);
						var firstGroupWithDefaultURLParams = myGroups.FirstOrDefault(g => !string.IsNullOrEmpty(g.DefaultUrlParameters));
						bool requiresRedirect = false; //implies that parameters are being modified and we need to redirect.

						if(firstGroupWithDefaultURLParams != null)
						{
							// Example: "a=1&b=2" adds a=1 and b=2. A segment without "=" throws on
							// the [1] index, which the catch below logs, and the redirect is
							// skipped.
							string[] defaultURLParams = firstGroupWithDefaultURLParams.DefaultUrlParameters.Split('&');
							foreach(var defaultParam in defaultURLParams)
							{
								var param = defaultParam.Split('=')[0];
								var value = defaultParam.Split('=')[1];
								context.AddToQueryString(param, value);
							}
							requiresRedirect = true;
						}
						// A chrome value already in the URL is kept; otherwise the portal settings
						// decide whether the tree starts collapsed.
						if (!context.ContainsKeyInQueryString("chrome"))
						{
                            PortalSettings portalSetting = Helper.GetPortalSettingsServiceClient().GetPortalSettings(new LocalMachineUserContext());

                            switch (forceMode)
                            {
                                case ForceMode.Studio:
                                case ForceMode.StudioH:
                                case ForceMode.StudioS:
                                    bool forceCollapse = portalSetting.CollapsedTreeOnStartStudio;
                                    
                                    if (forceCollapse)
                                    {
                                        context.AddToQueryString("chrome", ChromeSetting.CollapseNothingAutoHideTools.ToString());
                                        context.RemoveInQueryString("ForceStudio"); //don't want this in the url even if it somehow got in there. 
                                        requiresRedirect = true;
                                    }
                                    break;
                                case ForceMode.Html:
                                case ForceMode.Tablet:
                                case ForceMode.SL:
                                    bool forceCollapseUserPortal = portalSetting.CollapsedTreeOnStartUserPortal;


                                    if (forceCollapseUserPortal)
                                    {
                                        context.AddToQueryString("chrome", ChromeSetting.CollapseNothingAutoHideTools.ToString());
                                        requiresRedirect = true;
                                    }

                                    break;
                            }
						}
						if (requiresRedirect)
						{
							var redirectUrl = GetRewritingURL(context);
							// Redirect with false plus CompleteRequest ends the request without
							// the thread abort that Redirect(url) raises; return then skips the
							// credential and rule steps.
							HttpContext.Current.Response.Redirect(redirectUrl, false);
							HttpContext.Current.ApplicationInstance.CompleteRequest();
							return;
						}
						
                    }
                }
				catch (Exception ex)
				{
					// Errors in this block are only logged, so the request goes on to the steps
					// below.
					log.Error(ex);
				}
			}


            bool needRedirect = false;
			// The URL is computed only when ShouldRemoveAuthenticaitonParams allows it; otherwise
			// uri stays empty and no redirect can happen here.
			var uri = ShouldRemoveAuthenticaitonParams() ?
                RemoveAuthParamFromURL(HttpContext.Current.Request.Url.AbsoluteUri, context, out needRedirect):
				string.Empty;
            // A redirect here drops the credential parameters from the browser's address; the
            // regular rules then run on the follow-up request.
            if (needRedirect && !string.IsNullOrWhiteSpace(uri))
            {
                HttpContext.Current.Response.Redirect(uri, false);
                HttpContext.Current.ApplicationInstance.CompleteRequest();
            }
            else
            {
                // Run through the regular rewrite rules
                if (rules == null)
                {
                    rules = new List<IRewriteRule>();
                    // Types that also implement IStartupRewriteRule are skipped, since they
                    // already ran above.
                    Type[] types = DecisionsFramework.Utilities.TypeUtilities.FindAllPublicTypes(typeof(IRewriteRule));
                    foreach (Type type in types)
                    {
                        // check subtypes
                        if (!typeof(IStartupRewriteRule).IsAssignableFrom(type))
                            rules.Add(Activator.CreateInstance(type) as IRewriteRule);
                    }
                }
                RunRewriteRules(context, rules.ToArray());

            }
		}
		/// <summary>
		/// Rules run in ascending Order. When a rule matches, Stop ends the pass, Restart sets i to
		/// -1 so the loop begins again at index 0, and any other instruction moves on to the next
		/// rule. A restarting rule must leave the context so that it no longer matches, or the pass
		/// keeps looping.
		/// </summary>
		private void RunRewriteRules(RewriteContext context, IRewriteRule[] reWriterules)
		{
			if (reWriterules == null || reWriterules.Length == 0)
			{
				return;
			}
			bool log_processed = false;
			IRewriteRule[] sortedRules = reWriterules.OrderBy(rw => rw.Order).ToArray();
			List<string> logging = new List<string>();
			for(int i = 0; i < sortedRules.Count(); i++)
			{
                IRewriteRule rule = sortedRules[i];
				if (rule.IsMatch(context))
				{
					if (Global.IsInUnitTesting)
					{
						// In unit tests each match is recorded as "Name_ORDER=Order", and all
						// matches are sent as one comma-separated token keyed by the request URL.
						logging.Add(string.Format("{0}_ORDER={1}", rule.Name, rule.Order));
					}
					log.Warn("Matched Rule: {1} - {0}", rule.Name, rule.Order);
					log_processed = true;
					if (rule.GetProcessingInstruction(context) == Processing.Stop)
					{
						break;
					}
					if (rule.GetProcessingInstruction(context) == Processing.Restart)
						i = -1; // start back at the beginning

				}
			}

			if (Global.IsInUnitTesting)
			{
				FrameworkUnitTestServiceClient client = Code.ServicesHolder.FrameworkUnitTestService;
				string token = string.Format("{0}_MATCHED_RULES", HttpContext.Current.Request.Url.AbsoluteUri);
				client.AddToken(new LocalMachineUserContext(), Global.TestContextId, token, string.Join(",", logging));
			}

			// RewriteLocation runs only if at least one rule matched; with no match, the request
			// is left as it came.
			if (log_processed)
				RewriteLocation(context);
		}

		/// <summary>
		/// An authenticated SLUI request with a folder id, or an SLUI request with a flow tracking
		/// id, is redirected with its values in the URL fragment. When UseRedirect is set the
		/// browser is redirected; in any other case the path is rewritten on the server.
		/// </summary>
		public void RewriteLocation(RewriteContext context)
		{
			// ForceFormat is dropped from the query string before any branch is chosen.
			if (context.ContainsKeyInQueryString("ForceFormat"))
			{
				context.RemoveInQueryString("ForceFormat");
			}
			if (HttpContext.Current.Request.IsAuthenticated &&
				context.Location.IndexOf(string.Format("/{0}/", "SLUI"), StringComparison.InvariantCultureIgnoreCase) > -1 &&
				context.ContainsKeyInQueryString("folderid"))
			{

				string folderId = context.QueryString["FolderId"];
				string pageName = context.QueryString["PageName"];
				//need to convert ID to encoded string before rewriting it.
				if(!String.IsNullOrEmpty(folderId)
					&& (folderId.Contains("/") || folderId.Contains(".")))
				{
					// Example: "a/b.c" becomes "a~|~b|~|c". The folder id is only encoded when it
					// holds "/" or ".", so one with only "&" stays as it is; the page name below
					// is always encoded.
					folderId = folderId.Replace("/", "~|~").Replace(".", "|~|").Replace("&", "||~");
				}
				context.RemoveInQueryString("FolderId");
				context.RemoveInQueryString("PageName");

				if (!String.IsNullOrEmpty(pageName))
				{
					pageName = pageName.Replace("/", "~|~").Replace(".", "|~|").Replace("&", "||~");
				}
				// handle instances
				if (context.ContainsKeyInQueryString("InstanceName"))
				{
					// The escaped instance name goes just before "/SLUI/": "/app/SLUI/" with
					// instance "X" becomes "/app/X/SLUI/".
					string instanceName = Uri.EscapeDataString(context.QueryString["InstanceName"] ?? string.Empty);
					context.Location = context.Location.Insert(
						context.Location.IndexOf(string.Format("/{0}/", "SLUI"), StringComparison.InvariantCultureIgnoreCase),
						string.Format("/{0}", instanceName));
					context.RemoveInQueryString("InstanceName");
				}
				if (context.ContainsKeyInQueryString("ForceStudio"))
				{
					// Replace is case-sensitive and changes every "SLUI" in the location, while
					// the check above ignores case.
					context.Location = context.Location.Replace("SLUI", "StudioS");
					context.RemoveInQueryString("ForceStudio");
				}
				string queryString = GetQueryString(context.QueryString);
				if (!string.IsNullOrEmpty(queryString))
				{
					queryString = "&" + queryString;
				}

				// The & in names is encoded so that full names containing a . or & redirect correctly
				string redirecedPath = string.Format("{0}#FolderID={1}&PageName={2}{3}", context.Location, folderId, pageName, queryString);
				log.Warn("Rewriting Location: {0}", redirecedPath);

				if (Global.IsInUnitTesting)
				{
					FrameworkUnitTestServiceClient client = Code.ServicesHolder.FrameworkUnitTestService;
					string token = string.Format("{0}_REDIRECT_PATH", HttpContext.Current.Request.Url.AbsoluteUri);
					client.AddToken(new LocalMachineUserContext(), Global.TestContextId, token, redirecedPath);
				}
				HttpContext.Current.Response.Redirect(redirecedPath, false);
				HttpContext.Current.ApplicationInstance.CompleteRequest();
			}
			else if (context.Location.IndexOf(string.Format("/{0}/", "SLUI"), StringComparison.InvariantCultureIgnoreCase) > -1 &&
			context.ContainsKeyInQueryString("FlowTrackingId"))
			{
				// This branch does not require an authenticated request; the tracking id moves
				// from the query string into the fragment.
				string instanceTrackingId = context.QueryString["FlowTrackingId"];
				context.RemoveInQueryString("FlowTrackingId");
				if (context.ContainsKeyInQueryString("InstanceName"))
				{
					string instanceName = Uri.EscapeDataString(context.QueryString["InstanceName"] ?? string.Empty);
					context.Location = context.Location.Insert(
						context.Location.IndexOf(string.Format("/{0}/", "SLUI"), StringComparison.InvariantCultureIgnoreCase),
						string.Format("/{0}", instanceName));
					context.RemoveInQueryString("InstanceName");
				}
				string queryString = GetQueryString(context.QueryString);
				if (!string.IsNullOrEmpty(queryString))
				{
					queryString = "&" + queryString;
				}
				var redirecedPath = string.Format("{0}#FlowTrackingId={1}{2}", context.Location, instanceTrackingId, queryString);
				log.Warn("Rewriting Location: {0}", redirecedPath);

				if (Global.IsInUnitTesting)
				{
					FrameworkUnitTestServiceClient client = Code.ServicesHolder.FrameworkUnitTestService;
					string token = string.Format("{0}_REDIRECT_PATH", HttpContext.Current.Request.Url.AbsoluteUri);
					client.AddToken(new LocalMachineUserContext(), Global.TestContextId, token, redirecedPath);
				}
				HttpContext.Current.Response.Redirect(redirecedPath, false);
				HttpContext.Current.ApplicationInstance.CompleteRequest();
			}
			else if (context.UseRedirect)
			{
				var redirecedPath = GetRewritingURL(context);
				log.Warn("Redirecting Location: {0}", redirecedPath);
				if (Global.IsInUnitTesting)
				{
					FrameworkUnitTestServiceClient client = Code.ServicesHolder.FrameworkUnitTestService;
					string token = string.Format("{0}_REDIRECT_PATH", HttpContext.Current.Request.Url.AbsoluteUri);
					client.AddToken(new LocalMachineUserContext(), Global.TestContextId, token, redirecedPath);
				}
				HttpContext.Current.Response.Redirect(redirecedPath, false);
				HttpContext.Current.ApplicationInstance.CompleteRequest();
			}
			else
			{
				var redirecedPath = GetRewritingURL(context);
				log.Warn("Rewriting Location: {0}", redirecedPath);
				if(Global.IsInUnitTesting)
				{
					FrameworkUnitTestServiceClient client = Code.ServicesHolder.FrameworkUnitTestService;
					string token = string.Format("{0}_REWRITE_PATH", HttpContext.Current.Request.Url.AbsoluteUri);
					client.AddToken(new LocalMachineUserContext(), Global.TestContextId, token, redirecedPath);
				}
				// Rewrites on the server with empty path info, so the browser keeps the URL it
				// asked for.
				HttpContext.Current.RewritePath(context.Location,
					string.Empty,
					GetQueryString(context.QueryString));
			}

		}

		/// <summary>
		/// Returns the location followed by "?" and the query string, or the bare location when
		/// there are no query values.
		/// </summary>
		private string GetRewritingURL(RewriteContext context)
		{
			var queryString = GetQueryString(context.QueryString);
			if (!string.IsNullOrEmpty(queryString))
			{
				queryString = string.Format("?{0}", queryString);
			}
			var redirecedPath = string.Format("{0}{1}", context.Location, queryString);
			return redirecedPath;
		}

		private string GetQueryString(NameValueCollection nameValueCollection)
		{
			if (nameValueCollection == null || nameValueCollection.Count == 0)
				return string.Empty;

			// Keys and values are URL-encoded, and a key with several values gives one pair per
			// value, e.g. a=[1,2] becomes "a=1&a=2". Null or empty keys are dropped along with
			// their values.
			var parts = nameValueCollection.AllKeys
				.Where(k => !string.IsNullOrEmpty(k))
				.SelectMany(key => nameValueCollection.GetValues(key)
					.Select(value => string.Format("{0}={1}", HttpUtility.UrlEncode(key), HttpUtility.UrlEncode(value)))).ToArray();
			return string.Join("&", parts);
		}

		/// <summary>
		/// Only an authenticated request loses anything: a SessionID not starting with "NS-", and
		/// any UserId or Password. needRedirect tells whether something was removed, and the
		/// absolute URL is returned even when nothing changed.
		/// </summary>
		private string RemoveAuthParamFromURL(string url, RewriteContext context, out bool needRedirect)
		{
			url = GetAbsoluteUrl(url);
            needRedirect = false;
			string ret = url;

            if(
                HttpContext.Current.Request.IsAuthenticated
                )
            {
                if (context.ContainsKeyInQueryString("SessionID"))
                {
                    if (!context.QueryString["SessionID"].StartsWith("NS-"))
                    {
                        ret = Helper.RemoveQueryStringByKey(ret, "SessionID");
                        needRedirect = true;
                    }

                }

                if (context.ContainsKeyInQueryString("UserId"))
                {
                    ret = Helper.RemoveQueryStringByKey(ret, "UserId");
                    needRedirect = true;
                }

                if (context.ContainsKeyInQueryString("Password"))
                {
                    ret = Helper.RemoveQueryStringByKey(ret, "Password");
                    needRedirect = true;
                }

            }
            return ret;
		}

		private bool IsAbsoluteUrl(string url)
		{
			Uri result;
			return Uri.TryCreate(url, UriKind.Absolute, out result);
		}
		private string GetAbsoluteUrl(string url)
		{
			if (IsAbsoluteUrl(url))
				return url;
			HttpRequest request = HttpContext.Current.Request;
			url = string.Format("{0}://{1}:{2}{3}", request.Url.Scheme, request.Url.Host, request.Url.Port, VirtualPathUtility.ToAbsolute(url));
			return url;
		}

		/// <summary>
		/// Returns false for POST requests, API and REST URLs, action=api and the session login
		/// call, so their credential parameters are left in place.
		/// </summary>
		private bool ShouldRemoveAuthenticaitonParams()
		{

			HttpRequest request = HttpContext.Current.Request;
			if (request.RequestType == "POST")
				return false;
			if (request.Url.AbsoluteUri.IndexOf("/API/", StringComparison.OrdinalIgnoreCase) > -1)
				return false;
			if (request.Url.AbsoluteUri.IndexOf("/REST/", StringComparison.OrdinalIgnoreCase) > -1)
				return false;
			if (request["action"] != null && request["action"].Equals("api", StringComparison.OrdinalIgnoreCase))
				return false;
			if (request.Url.AbsoluteUri.IndexOf("/loginuserandgetsessionid", StringComparison.OrdinalIgnoreCase) > -1)
				return false;

			return true;
		}
	}
}
