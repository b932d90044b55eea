/*
 * Data for a health-check view. Machine, runtime and app-domain facts are read live from
 * Environment and AppDomain on each access, while SHM status, application identity and
 * authentication mode are set by the caller. MemoryDetalis and ProcessDetails are serializable
 * holders for available memory and per-process memory.
 */
using DecisionsFramework.Utilities.Xml.DataAccess;
using System;
using System.Security.Principal;
using System.Web.Configuration;


namespace RenriZa.Models.Account
{
    public class HealthCheckModel
    {
        public string MachineName => Environment.MachineName;
        public bool ShmStatus { get; set; }
        public String ApplicationTrust => AppDomain.CurrentDomain.ApplicationTrust.ToString();
        public string FriendlyName => AppDomain.CurrentDomain.FriendlyName;
        public String OSVersion => Environment.OSVersion.ToString();
        public String Version => Environment.Version.ToString();
        public bool Is64BitOperatingSystem => Environment.Is64BitOperatingSystem;
        public String ApplicationIdentityCodeBase { get; set; }
        public String ApplicationIdentityFullName { get; set; }
        public String AuthenticationMode { get; set; }
        /// <summary>
        /// A missing setting gives null, which Convert.ToBoolean turns into false; values other
        /// than "true" or "false" in any case throw FormatException.
        /// </summary>
        public bool HealthCheckInSecure => Convert.ToBoolean(WebConfigurationManager.AppSettings["HealthCheckInSecure"]);
    }

    [Serializable]
    public class MemoryDetalis
    {
        /// <summary>
        /// A decimal amount; its unit is set by whoever fills it in.
        /// </summary>
        public decimal AvailableMemory { get; set; }
        public ProcessDetails[] ProcessDetails { get; set; }
    }

    [Serializable]
    public class ProcessDetails
    {
        public ProcessDetails()
        {
        }
        /// <summary>
        /// Sets the name and memory amount together; the parameterless constructor leaves them as
        /// null and 0.
        /// </summary>
        public ProcessDetails(string name, decimal memory)
        {
            Name = name;
            Memory = memory;
        }
        public string Name { get; set; }
        public decimal Memory { get; set; }
    }
}
