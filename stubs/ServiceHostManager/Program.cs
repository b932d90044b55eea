// Stand-in for the platform's Service Host Manager (a Windows service no registry serves). It hosts
// the contract the web application calls (IServerConfigurationService) over HTTP on this machine,
// since Mono's WCF has no named pipes, and answers from its own settings file.
// Usage: ServiceHostManager.exe <port> [settings.xml]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
            Console.WriteLine("Service Host Manager stand-in listening on port {0}", port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
