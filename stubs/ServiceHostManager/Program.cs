// Stand-in for the platform's Service Host Manager (a Windows service no registry serves). It hosts
// the contract the web application calls (IServerConfigurationService) over HTTP on this machine,
// since Mono's WCF has no named pipes, and answers from its own settings file. It also hosts each
// instance's activation service (IActivationService) and the API services that one hosts.
// Usage: ServiceHostManager.exe <port> [settings.xml]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading;

namespace ServiceHostManager
{
    /// <summary>The reply the web application reads (same data contract name and namespace).</summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DecisionsFramework.ServiceLayer.Services.ServerManagement")]
    public class ServerConfiguration
    {
        [DataMember] public bool IsMultiInstances { get; set; }
        [DataMember] public string[] InstanceNames { get; set; }
        [DataMember] public string DefaultInstanceName { get; set; }
        [DataMember] public string ServerName { get; set; }
        [DataMember] public string Title { get; set; }
        [DataMember] public bool EnableGuestAccount { get; set; }
        [DataMember] public bool ShowRememberMe { get; set; }
        [DataMember] public bool HideForgotPassword { get; set; }
        [DataMember] public bool CanRegisterUser { get; set; }
        [DataMember] public bool ShowStudioLoginOptionOnLoginPage { get; set; }
        [DataMember] public string LocallyAddressableIISWebsiteIPOrDNSName { get; set; }
        [DataMember] public int HttpEndpointPort { get; set; }
        [DataMember] public int HttpsEndpointPort { get; set; }
        [DataMember] public string VirtualDirectory { get; set; }
        [DataMember] public string ContactUsURL { get; set; }
        [DataMember] public string HelpURL { get; set; }
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DecisionsFramework.ServiceLayer.Services.ServerManagement")]
    public class Server
    {
        [DataMember] public string ServerName { get; set; }
        [DataMember] public string GroupUrl { get; set; }
    }

    [DataContract(Namespace = "")]
    public class Settings
    {
        [DataMember(Order = 1)] public ServerConfiguration Configuration { get; set; }
        [DataMember(Order = 2)] public SettingsServer[] Servers { get; set; }
        [DataMember(Order = 3)] public SettingsUser[] Users { get; set; }
        /// <summary>Shared with the platform stand-in, which checks the secured user keys with it.</summary>
        [DataMember(Order = 4)] public string SecuredKeySecret { get; set; }
        /// <summary>The services an instance's activation service can host (the platform's API services).</summary>
        [DataMember(Order = 5)] public string[] HostedServices { get; set; }
    }

    [DataContract(Name = "Server", Namespace = "")]
    public class SettingsServer
    {
        [DataMember(Order = 1)] public string ServerName { get; set; }
        [DataMember(Order = 2)] public string GroupUrl { get; set; }
        [DataMember(Order = 3)] public string PortalUrl { get; set; }
        [DataMember(Order = 4)] public string[] Instances { get; set; }
    }

    [DataContract(Name = "User", Namespace = "")]
    public class SettingsUser
    {
        [DataMember(Order = 1)] public string Email { get; set; }
        [DataMember(Order = 2)] public string[] Instances { get; set; }
    }

    [ServiceContract(Name = "IServerConfigurationService", Namespace = "http://tempuri.org/")]
    public interface IServerConfigurationService
    {
        [OperationContract] ServerConfiguration GetConfiguration();
        [OperationContract] bool CheckAccountIsInstanceUser(string userEmail);
        [OperationContract] string[] GetRunningUserInstances(string userEmail);
        [OperationContract] Server[] GetServersHostingInstanceByName(string instanceName);
        [OperationContract] string CreateSecuredUserContextKey(string emailAddress, string instanceName);
        [OperationContract] string MakePortalUrlOnServer(string serverName, string instanceName, string relativeUrl);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ServerConfigurationService : IServerConfigurationService
    {
        private readonly Settings settings;

        public ServerConfigurationService(Settings settings) { this.settings = settings; }

        public Settings Settings { get { return settings; } }

        private string[] InstancesOf(string userEmail)
        {
            var user = (settings.Users ?? new SettingsUser[0]).FirstOrDefault(u => string.Equals(u.Email, userEmail, StringComparison.OrdinalIgnoreCase));
            return user == null || user.Instances == null ? new string[0] : user.Instances;
        }

        public ServerConfiguration GetConfiguration() { return settings.Configuration; }

        public bool CheckAccountIsInstanceUser(string userEmail)
        {
            return InstancesOf(userEmail).Any(i => !string.Equals(i, settings.Configuration.DefaultInstanceName, StringComparison.OrdinalIgnoreCase));
        }

        public string[] GetRunningUserInstances(string userEmail)
        {
            var running = (settings.Servers ?? new SettingsServer[0]).SelectMany(s => s.Instances ?? new string[0]);
            return InstancesOf(userEmail).Where(i => running.Contains(i, StringComparer.OrdinalIgnoreCase)).ToArray();
        }

        public Server[] GetServersHostingInstanceByName(string instanceName)
        {
            return (settings.Servers ?? new SettingsServer[0])
                .Where(s => (s.Instances ?? new string[0]).Contains(instanceName, StringComparer.OrdinalIgnoreCase))
                .Select(s => new Server { ServerName = s.ServerName, GroupUrl = s.GroupUrl }).ToArray();
        }

        /// <summary>"email|instance|expiry ticks|signature", signed with the shared secret; valid for two minutes.</summary>
        public string CreateSecuredUserContextKey(string emailAddress, string instanceName)
        {
            string payload = string.Join("|", emailAddress, instanceName, DateTime.UtcNow.AddMinutes(2).Ticks.ToString());
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(settings.SecuredKeySecret)))
                return payload + "|" + Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(payload)));
        }

        public string MakePortalUrlOnServer(string serverName, string instanceName, string relativeUrl)
        {
            var server = (settings.Servers ?? new SettingsServer[0]).FirstOrDefault(s => string.Equals(s.ServerName, serverName, StringComparison.OrdinalIgnoreCase));
            if (server == null) throw new FaultException("Unknown server " + serverName);
            return server.PortalUrl.TrimEnd('/') + "/" + (relativeUrl ?? "").TrimStart('/');
        }
    }

    [ServiceContract(Name = "IActivationService", Namespace = "http://tempuri.org/")]
    public interface IActivationService
    {
        [OperationContract] bool IsStarted();
        [OperationContract] void Start();
        [OperationContract] HostStatus HostService(string serviceName);
    }

    public enum HostStatus { Hosted, ServiceNotFound }

    /// <summary>
    /// One instance's activation service. Once started it hosts the settings' services: each answers
    /// the POSTs sent to {locally addressable name}:{HTTP endpoint port}/{instance}/API/{service}/
    /// with what it received.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ActivationService : IActivationService
    {
        private readonly Settings settings;
        private readonly string instance;
        private readonly Dictionary<string, HttpListener> hosted = new Dictionary<string, HttpListener>(StringComparer.OrdinalIgnoreCase);
        private bool started;

        public ActivationService(Settings settings, string instance) { this.settings = settings; this.instance = instance; }

        public bool IsStarted() { return started; }

        public void Start() { started = true; }

        public HostStatus HostService(string serviceName)
        {
            if (!started || !(settings.HostedServices ?? new string[0]).Contains(serviceName, StringComparer.OrdinalIgnoreCase))
                return HostStatus.ServiceNotFound;
            lock (hosted)
                if (!hosted.ContainsKey(serviceName))
                {
                    var listener = new HttpListener();
                    listener.Prefixes.Add(string.Format("http://{0}:{1}/{2}/API/{3}/", settings.Configuration.LocallyAddressableIISWebsiteIPOrDNSName, settings.Configuration.HttpEndpointPort, instance, serviceName));
                    listener.Start();
                    hosted[serviceName] = listener;
                    new Thread(() => Serve(listener, serviceName)) { IsBackground = true }.Start();
                }
            return HostStatus.Hosted;
        }

        private static void Serve(HttpListener listener, string serviceName)
        {
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string body;
                using (var reader = new StreamReader(context.Request.InputStream)) body = reader.ReadToEnd();
                string answer = new System.Xml.Linq.XElement("Received", new System.Xml.Linq.XAttribute("service", serviceName),
                    new System.Xml.Linq.XAttribute("action", context.Request.Headers["SOAPAction"] ?? ""), body).ToString();
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }

    public static class Program
    {
        public static Settings Load(string path)
        {
            using (var stream = File.OpenRead(path))
                return (Settings)new DataContractSerializer(typeof(Settings)).ReadObject(stream);
        }

        public static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            string settingsPath = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.xml");
            var service = new ServerConfigurationService(Load(settingsPath));
            var host = new ServiceHost(service, new Uri(string.Format("http://127.0.0.1:{0}/", port)));
            host.AddServiceEndpoint(typeof(IServerConfigurationService), new BasicHttpBinding(), "ServiceConfiguration");
            host.Open();
            var configuration = service.GetConfiguration();
            foreach (string instance in new[] { configuration.DefaultInstanceName }.Concat(configuration.InstanceNames ?? new string[0]).Distinct())
            {
                var activation = new ServiceHost(new ActivationService(service.Settings, instance), new Uri(string.Format("http://127.0.0.1:{0}/decisions/{1}/", port, instance)));
                activation.AddServiceEndpoint(typeof(IActivationService), new BasicHttpBinding(), "activationservice");
                activation.Open();
            }
            Console.WriteLine("Service Host Manager stand-in listening on port {0}", port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
