/*
 * Keeps an editable copy of the current request's path, raw URL and query string, so that rewrite
 * logic can inspect and change them without touching the request. The constructor takes this
 * snapshot once. After that, the Location, RawUrl and QueryString properties and the query-string
 * helpers work only on the copy. The class also resolves "~/" locations against the application
 * path and holds a shared regex for URLs at the application root.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using DecisionsFramework;
using RenriZa.RewriteURL;

namespace RenriZa.RewriteURL {
    public class RewriteContext {
        public bool UseRedirect {
            get { return useRedirect; }
            set { useRedirect = value; }
        }
        private bool useRedirect;

        private RewriteEngine engine;


        public RewriteContext(RewriteEngine engine) {
            this.engine = engine;
            // Request.QueryString is read-only, so a new collection is built from it; this lets
            // the helpers below add, remove and rename keys.
            this.QueryString = new NameValueCollection(System.Web.HttpContext.Current.Request.QueryString);
            this.Location = System.Web.HttpContext.Current.Request.Path;
            this.RawUrl = System.Web.HttpContext.Current.Request.RawUrl;
        }

        private string location;
        public string Location
        {
            get { return location; }
            set { location = value; }
        }

        private string rawUrl;
        public string RawUrl {
            get { return rawUrl; }
            set { rawUrl = value; }
        }

        private NameValueCollection queryStringCollection;
        public NameValueCollection QueryString {
           get { return queryStringCollection; }
           set { queryStringCollection = value; }
        }

        public void AddToQueryString(string key, string value)
        {
            QueryString[key] = value;
        }

        public void RemoveInQueryString(string key)
        {
			if(QueryString.AllKeys.Contains(key, StringComparer.OrdinalIgnoreCase))
                QueryString.Remove(key);
        }

        public bool ContainsKeyInQueryString(string key)
        {
            return QueryString.AllKeys.Contains(key, StringComparer.OrdinalIgnoreCase);
        }

        public void ReplaceKeyInQueryString(string oldKey, string newKey)
        {
			if(QueryString.AllKeys.Contains(oldKey, StringComparer.OrdinalIgnoreCase))
            {
                // The indexer joins multiple values with commas, so a key with values 1 and 2
                // moves to newKey as the single value "1,2". Add appends, so an existing newKey
                // gains this value alongside its own instead of being replaced.
                string value = QueryString[oldKey];
                QueryString.Remove(oldKey);
                QueryString.Add(newKey, value);
            }
        }

        public string ResolveLocation(string location, params object[] parameters)
        {
            if (location == null)
            {
                throw new ArgumentNullException("location");
            }
            // A call with no extra arguments still passes an empty array, so location always goes
            // through String.Format here and any literal braces in it must be doubled.
            if (parameters != null)
                location = String.Format(location, parameters);
            string appPath = System.Web.HttpContext.Current.Request.ApplicationPath;
            // A root application has ApplicationPath "/" and is left as it is; a virtual directory
            // gets a trailing slash. With "/app", the location "~/x/{0}" and the argument 5 give
            // "/app/x/5".
            if (appPath != null && appPath.Length > 1)
            {
                appPath += "/";
            }
            return location.Replace("~/", appPath);
        }

        /// <summary>
        /// Built once, when the type is first initialized, from whatever request is current at that
        /// moment. For application path "/app" it is "^/app/"; for "/" it is "^/".
        /// </summary>
        public static string APPLICATION_BASE_PATTERN = @"^" + System.Web.HttpContext.Current.Request.ApplicationPath + (System.Web.HttpContext.Current.Request.ApplicationPath != null && System.Web.HttpContext.Current.Request.ApplicationPath.Length > 1 ? "/" : "");
        public const string VIRTUAL_PATHS_REGEX = @"(STUDIOH|STUDIOS|STUDIO|HUI|SL|H|NoSL|T|M)";
        /// <summary>
        /// Matches the application base optionally followed by one of the virtual path names (and at
        /// most a slash after it), ignoring case; longer names come first in the group, so STUDIOH matches before STUDIO or
        /// H.
        /// </summary>
        public static string PARAMETER_RULE_REGEX_PATTERN = APPLICATION_BASE_PATTERN + VIRTUAL_PATHS_REGEX + "?/?$";
        /// <summary>
        /// With application path "/app" this matches "/app/", "/app/sl" and "/APP/STUDIO/", but not
        /// "/app/sl/x".
        /// </summary>
        public static Regex PARAMETER_RULE_REGEX = new Regex(PARAMETER_RULE_REGEX_PATTERN, RegexOptions.Compiled | RegexOptions.IgnoreCase);


    }
    }
