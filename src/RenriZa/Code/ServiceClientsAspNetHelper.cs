/*
 * Works out which instance the current ASP.NET request belongs to and points the framework's
 * static ServiceClientFactory at that instance's ServiceFetcher endpoint over HTTP or HTTPS. The
 * instance name comes from the request, its URL, the signed-in identity or the configured default,
 * in that order. Setup rewrites mode, instance and scheme on every call but builds the endpoint
 * URL and binding only while the factory reports it is not initialized. Ports and virtual
 * directory are read from the server configuration and cached in static fields.
 */
using RenriZa.ServerConfiguration;
using System;
using System.Text.RegularExpressions;
using System.Web;

namespace RenriZa.Code
{
    public static class ServiceClientsAspNetHelper
    {
        private static DecisionsFramework.Log log = new DecisionsFramework.Log(typeof(ServiceClientsAspNetHelper));

        public static void Setup()
        {
            Setup(GetCurrentInstanceName());
        }

        public static string GetCurrentInstanceName()
        {
            // The first source is the request's "InstanceName" value, which HttpRequest's indexer
            // looks up in the query string, form, cookies and server variables; the URL path comes
            // next.
            if (HttpContext.Current != null)
            {
                string instanceName = HttpContext.Current.Request["InstanceName"];
                if (string.IsNullOrEmpty(instanceName))
                {
                    instanceName = GetInstanceNameFromURL();
                }
                if (!string.IsNullOrEmpty(instanceName))
                    return instanceName;
            }
            // When neither gives a name, the signed-in DecisionsPrincipal's identity supplies the
            // instance, and failing that the configured default does.
            if (HttpContext.Current != null && HttpContext.Current.User != null && HttpContext.Current.User is DecisionsPrincipal)
            {
                DecisionsIdentity identity = (DecisionsIdentity)((DecisionsPrincipal)HttpContext.Current.User).Identity;
                if (!string.IsNullOrEmpty(identity.InstanceName))
                    return identity.InstanceName;
            }
            return ServerConfigurationClient.GetServerConfiguration().DefaultInstanceName;
        }

        public static string GetInstanceNameFromURL()
        {
            // Needs a current HttpContext; returns null when the URL names no known instance or
            // there is no configuration.
            return GetInstanceNameFromRawURL(HttpContext.Current.Request.RawUrl);
        }

        public static string GetInstanceNameFromRawURL(string rawUrl)
        {
            string instanceName = null;
            var config = ServerConfigurationClient.GetServerConfiguration(false, false);
            if (config != null)
            {
                var names = new System.Collections.Generic.List<string>();
                names.Add(config.DefaultInstanceName);
                if (config.IsMultiInstances)
                {
                    names.AddRange(config.InstanceNames);
                }
                // Word boundaries keep a longer path segment from matching a shorter name: names
                // Default and Acme give (\bDefault\b|\bAcme\b), so "/Defaults/x" does not yield
                // Default.
                string namesWithBars = string.Format(@"(\b{0}\b)", string.Join(@"\b|\b", names.ToArray()));
                string appPath = HttpContext.Current.Request.ApplicationPath;
                // If appPath is simply "/", we can't make it ""
                //   but, if it's "/path", we need to make it "/path/"
                if (appPath != null && appPath.Length > 1)
                {
                    appPath += "/";
                }
                // With application path "/app" the pattern is ^/app/(\bDefault\b|\bAcme\b)(.*)?$,
                // and "/app/Acme/Login.aspx" yields "Acme" from group 1.
                string urlRegex = @"^" + appPath + namesWithBars + @"(.*)?$";
                var urlMatcher = new Regex(urlRegex, RegexOptions.IgnoreCase);
                if (urlMatcher.IsMatch(rawUrl))
                {
                    var match = urlMatcher.Match(rawUrl);
                    instanceName = match.Groups[1].Value;
                }
            }
            return instanceName;
        }

        public static void Setup(string instanceName)
        {
            // Without a request nothing is changed, so calls outside ASP.NET leave the factory as
            // it was.
            if (HttpContext.Current == null) return;
            
            if (string.IsNullOrEmpty(instanceName)) 
                instanceName = ServerConfigurationClient.GetServerConfiguration().DefaultInstanceName;

            DecisionsFramework.ServiceClientFactory.Mode = DecisionsFramework.FactoryMode.HttpService;
            // InstanceName is set before the URL is built because GetHttpFetcherURL and
            // GetHttpsFetcherURL read it back from the factory.
            DecisionsFramework.ServiceClientFactory.InstanceName = instanceName;
            DecisionsFramework.ServiceClientFactory.Scheme = HttpContext.Current.Request.Url.Scheme;

            if (!DecisionsFramework.ServiceClientFactory.Initialized)
            {
                string securityOption = ServerConfigurationClient.GetServerConfiguration().WebClientSecurityOption;
                if (securityOption == "Secure")
                {
                    // ServicePointManager is process-wide, so the "Secure" option sets the TLS
                    // versions for every outgoing connection the process makes.
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12 | System.Net.SecurityProtocolType.Tls13;
                }
                string host = ServerConfigurationClient.GetServerConfiguration().LocallyAddressableIISWebsiteIPOrDNSName;
                string url;
                DecisionsFramework.ServiceLayer.Services.ServiceManagement.BindingType bindingType;
                // The scheme of the request that triggers setup decides the binding; schemes other
                // than http and https throw NotSupportedException.
                if (DecisionsFramework.ServiceClientFactory.Scheme == "http")
                {
                    url = GetHttpFetcherURL(host);
                    bindingType = DecisionsFramework.ServiceLayer.Services.ServiceManagement.BindingType.HttpService;
                }
                else if (DecisionsFramework.ServiceClientFactory.Scheme == "https")
                {
                    url = GetHttpsFetcherURL(host);
                    bindingType = DecisionsFramework.ServiceLayer.Services.ServiceManagement.BindingType.HttpsService;
                }
                else
                    throw new NotSupportedException("not supported scheme " + DecisionsFramework.ServiceClientFactory.Scheme);
                DecisionsFramework.ServiceClientFactory.Setup(url, bindingType);
            }
        }

        private static int? httpPort;
        public static int HttpPort
        {
            get
            {
                // Loaded on first use and kept; if the configuration has no HTTP port, every read
                // reloads the null and throws.
                if (!httpPort.HasValue)
                {
                    httpPort = ServerConfigurationClient.GetServerConfiguration().HttpEndpointPort;
                }
                if (!httpPort.HasValue)
                    throw new Exception("There is no SHM Http Port specified in configuration.");
                return httpPort.Value;
            }
        }

        private static int? httpsPort;
        public static int HttpsPort
        {
            get
            {
                if (!httpsPort.HasValue)
                {
                    httpsPort = ServerConfigurationClient.GetServerConfiguration().HttpsEndpointPort;
                }
                if (!httpsPort.HasValue)
                    throw new Exception("There is no SHM Https Port specified in configuration.");
                return httpsPort.Value;
            }
        }

        private static string virtualDirectory;
        public static string VirtualDirectory
        {
            get
            {
                // A null value is fetched again on each read; an empty one is cached.
                if (virtualDirectory == null)
                {
                    virtualDirectory = ServerConfigurationClient.GetServerConfiguration().VirtualDirectory;
                }
                return virtualDirectory;
            }
        }

        public static string GetHttpFetcherURL(string host)
        {
            string vd = VirtualDirectory;

            if (!string.IsNullOrEmpty(vd))
                vd = "/" + vd;

            return string.Format("http://{0}:{1}{3}/{2}/API/ServiceFetcher", host, HttpPort, DecisionsFramework.ServiceClientFactory.InstanceName, vd);
        }

        /// <summary>
        /// Same layout as GetHttpFetcherURL, with the https scheme and HttpsPort.
        /// </summary>
        public static string GetHttpsFetcherURL(string host)
        {
            string vd = VirtualDirectory;

            if (!string.IsNullOrEmpty(vd))
                vd = "/" + vd;

            return string.Format("https://{0}:{1}{3}/{2}/API/ServiceFetcher", host, HttpsPort, DecisionsFramework.ServiceClientFactory.InstanceName, vd);
        }

        /// <summary>
        /// Resets the factory and clears its instance and scheme, leaving HttpService mode; the
        /// cached ports and virtual directory are kept.
        /// </summary>
        internal static void Reset()
        {
            DecisionsFramework.ServiceClientFactory.Reset();
            DecisionsFramework.ServiceClientFactory.Mode = DecisionsFramework.FactoryMode.HttpService;
            DecisionsFramework.ServiceClientFactory.InstanceName = null;
            DecisionsFramework.ServiceClientFactory.Scheme = null;
        }
    }
}
