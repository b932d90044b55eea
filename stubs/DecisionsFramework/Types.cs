// Stand-in for the DecisionsFramework platform library: the data types of the platform's services
// that the web application reads and fills.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.ServiceLayer.Actions;

namespace DecisionsFramework.ServiceLayer.Services.Folder
{
    public enum DisplayType { Web, Mobile, Tablet }

    [Flags]
    public enum FolderPermission { None = 0, FolderExplorerView = 1, CanParticipate = 2, All = 3 }

    [Serializable]
    public class Folder
    {
        public string FolderID { get; set; }
        public string EntityName { get; set; }
    }

    [Serializable]
    public class FolderForTree
    {
        public string FolderID { get; set; }
        public string FolderName { get; set; }
        public string FolderTypeName { get; set; }
        public string CreatedBy { get; set; }
        public bool Hidden { get; set; }
        public bool HasSubFolders { get; set; }
    }

    [Serializable] public class EntityTypeInfo { public string EntityTypeName { get; set; } }

    [Serializable]
    public class SimpleFolderNode
    {
        public string Folder { get; set; }
        public SimpleFolderNode[] Children { get; set; }
        public int Id { get; set; }
        public string Text { get; set; }
        public string Path { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Groups
{
    [Serializable]
    public class Group
    {
        public string GroupId { get; set; }
        public string EntityName { get; set; }
        public string DefaultUrlParameters { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Accounts
{
    public enum UserAuthenticationType { UsernameandPassword, ActiveDirectory }
    public enum AccountType { User, Administrator }

    [Serializable]
    public class Account
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailAddress { get; set; }
        public string EntityDescription { get; set; }
        public UserAuthenticationType AuthenticationType { get; set; }
        public AccountType UserType { get; set; }
        public bool CanUsePortal { get; set; }
        public bool IsActive { get; set; }
        public bool IsConfirmed { get; set; }
    }

    [Serializable]
    public class Address
    {
        public string AddressLine1 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Accounts.ActiveDirectory
{
    [Serializable] public class ActiveDirectoryServerRegistration { public bool AutoCreateUsersOnInitialLogin { get; set; } }
}

namespace DecisionsFramework.Design
{
    public enum StudioTechnologyType { Html, Silverlight }

    [Serializable]
    public class DesignerSettings
    {
        public StudioTechnologyType StudioTechnology { get; set; }
        public string DefaultDesignFolder { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Portal
{
    public enum PortalSizeBehavior { Stretch, Fixed, Minimum }
    public enum ChromeSetting { CollapseNothing, CollapseNothingAutoHideTools }
    public enum HostStatus { Hosted, ServiceNotFound }

    [Serializable]
    public class PortalSettings
    {
        public bool UseMobilePortalonTablet { get; set; }
        public bool AllowSelfRegisterUsers { get; set; }
        public string TermsOfServices { get; set; }
        public bool RegisteredUsersMustConfirm { get; set; }
        public string[] DefaultGroups { get; set; }
        public bool AddSecureCookie { get; set; }
        public PortalSizeBehavior SizingBehavior { get; set; }
        public int WidthForSizingBehavior { get; set; }
        public int HeightForSizingBehavior { get; set; }
        public string SloganText { get; set; }
        public bool ShowDetailLinkOnErrorDialog { get; set; }
        public bool CollapsedTreeOnStartStudio { get; set; }
        public bool CollapsedTreeOnStartUserPortal { get; set; }
        public string Theme { get; set; }
        public byte[] Logo { get; set; }
        public byte[] LoginLogo { get; set; }
        public bool DifferentLoginLogo { get; set; }
        public bool InferWebPageTitleFromUrl { get; set; }
        public string DefaultWebPageTitle { get; set; }
        public int MinPortalWidth { get; set; }
        public int MinPortalHeight { get; set; }
        public bool UseBrowserZoom { get; set; }
    }

    [Serializable] public class BasicSetupInfo { public string BrowserWebPageName { get; set; } }

    /// <summary>The platform host's activation contract, one per instance.</summary>
    [ServiceContract]
    public interface IActivationService
    {
        [OperationContract] bool IsStarted();
        [OperationContract] void Start();
        [OperationContract] HostStatus HostService(string serviceName);
    }
}

namespace DecisionsFramework.ServiceLayer.Services.ServerManagement
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DecisionsFramework.ServiceLayer.Services.ServerManagement")]
    public class Server
    {
        [DataMember] public string ServerName { get; set; }
        [DataMember] public string GroupUrl { get; set; }
        [DataMember] public string DefaultAddress { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.ServiceManagement
{
    public enum BindingType { HttpService, HttpsService }
    public enum InstallType { Web }
}

namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    public enum ElementType { Flow, Rule, BusinessRule, Page, Form, Report, TruthTable }

    [DataContract]
    public class ElementRegistration
    {
        [DataMember] public IEnumerable<ElementType> ElementAttribute { get; set; }
        [DataMember] public string ComponentRegistrationId { get; set; }
        [DataMember] public string EntityName { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.ContextData
{
    [Serializable]
    public class DataPair
    {
        public DataPair() { }
        public DataPair(string name, object value) { Name = name; OutputValue = value; }
        public string Name { get; set; }
        public object OutputValue { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.ClientEvents
{
    [Serializable]
    public class InstanceAwareEventData
    {
        public object Value { get; set; }
        public string InstanceName { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Support
{
    [Serializable] public class FSUnitHealth { public string Name { get; set; } public string Path { get; set; } public bool IsHealthy { get; set; } public string Message { get; set; } }
    [Serializable] public class FSHealthCheckData { public FSUnitHealth[] FSHealth { get; set; } }
    [Serializable] public class DatabaseHealthTableData { public string TableName { get; set; } public long RowCount { get; set; } }
    [Serializable] public class DBHealthCheckData { public DatabaseHealthTableData[] TableData { get; set; } }
}

namespace DecisionsFramework.Design.Report.Service.Comunication
{
    public enum ReportTextOutputType { Text, Full }

    [Serializable]
    public class ReportTextOutput
    {
        public string ItemText { get; set; }
        public BaseActionType[] Actions { get; set; }
    }

    [Serializable] public class ReportRow { public object[] Data { get; set; } }
    [Serializable] public class ResultData { public string[] Columns { get; set; } public ReportRow[] Rows { get; set; } }
}

namespace DecisionsFramework.Design.Report
{
    [Serializable] public class EntityReportAction : BaseActionType { public string EntityTypeName { get; set; } public string EntityID { get; set; } }
}

namespace DecisionsFramework.Design.Flow.Mapping
{
    [Serializable] public class DecisionsType { public string Name { get; set; } }

    [Serializable]
    public class DecisionsNativeType : DecisionsType
    {
        public DecisionsNativeType() { }
        public DecisionsNativeType(Type type) { Name = type.FullName; }
        public Type ToNativeType() { return Type.GetType(Name); }
    }

    [Serializable]
    public class DataDescription
    {
        public string Name { get; set; }
        public DecisionsType Type { get; set; }
        public bool IsList { get; set; }
    }
}
