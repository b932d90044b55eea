/*
 * Data contract for the server configuration returned by the server management service. It carries
 * the flags, URLs, ports and instance settings that the pages read during startup and login.
 */
using System.Runtime.Serialization;
using DecisionsFramework.ServiceLayer.Utilities;
namespace RenriZa.ServerConfiguration {
    /// <summary>
    /// The namespace must match the sending service's contract namespace for deserialization to
    /// work. No DataMember sets a Name, so each property name is its wire name; renaming a property
    /// breaks the mapping and leaves that property at its default.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DecisionsFramework.ServiceLayer.Services.ServerManagement")]
    public class ServerConfiguration {
        [DataMember]
        public bool IsMultiInstances { get; set; }

        [DataMember]
        public bool CanRegisterUser { get; set; }

        [DataMember]
        public int HttpEndpointPort { get; set; }

        [DataMember]
        public int HttpsEndpointPort { get; set; }

        [DataMember]
        public bool ShowRememberMe { get; set; }

        /// <summary>
        /// The main portal page uses this as its title, unless the studio portal is forced or the
        /// value is blank.
        /// </summary>
        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public bool AutoSignIn { get; set; }

        [DataMember]
        public bool USEChromeSSO { get; set; }

        [DataMember]
        public bool UseClientFastCall { get; set; }

        /// <summary>
        /// Passed to the Silverlight object builder on the main portal page.
        /// </summary>
        [DataMember]
        public bool UseGPUAcceleration { get; set; }
         
        [DataMember]
        public string ContactUsURL { get; set; }
                
        [DataMember]
        public string HelpURL { get; set; }
                
        [DataMember]
        public string NewsFeed { get; set; }
        
        [DataMember]
        public bool ShowUnhandledExceptionDialog { get; set; }

        [DataMember]
        public string ServerName { get; set; }

        [DataMember]
        public double ClientStorageQuota { get; set; }

        [DataMember]
        public string DefaultAdministratorEmailAddress { get; set; }

        [DataMember]
        public bool IsUsingDefaultCredentials { get; set; }

        [DataMember]
        public string VirtualDirectory { get; set; }

        [DataMember]
        public string ProductTitle { get; set; }

        [DataMember]
        public bool EnableGuestAccount { get; set; }

        [DataMember]
        public bool HideForgotPassword { get; set; }

        [DataMember]
        public string[] InstanceNames { get; set; }

        /// <summary>
        /// Multi-instance Windows login checks every user against this instance first, and rejects
        /// instance users who name it explicitly.
        /// </summary>
        [DataMember]
        public string DefaultInstanceName { get; set; }

        [DataMember]
        public string LocallyAddressableIISWebsiteIPOrDNSName { get; set; }

        [DataMember]
        public bool SSOEnabled { get; set; }

        [DataMember]
        public string SSOHandlerTypeName { get; set; }

        [DataMember]
        public ServerType ServerType { get; set; }

        [DataMember]
        public string CustomSelfRegistrationURL { get; set; }

        [DataMember]
        public bool ShowStudioLoginOptionOnLoginPage { get; set; }
        
        [DataMember]
        public bool IsClusteringModeOn { get; set; }

        [DataMember]
        public string StudioBaseUrl { get; set; }

        [DataMember]
        public string PlatformServerId { get; set; }

        [DataMember]
        public string WebClientSecurityOption { get; set; }

        [DataMember]
        public bool UseTimeZoneTranslation { get; set; }


    }
}
