// Stand-in for the DecisionsFramework platform library: the user contexts that the web application
// hands to every service call.
using System;
using DecisionsFramework.ServiceLayer.Services.Folder;

namespace DecisionsFramework.ServiceLayer.Utilities
{
    [Serializable]
    public abstract class AbstractUserContext
    {
        public string ClientEventSessionId { get; set; }
        public bool StudioPortal { get; set; }
    }

    [Serializable] public class SessionUserContext : AbstractUserContext { public string SessionValue { get; set; } }
    [Serializable] public class PasswordCredentialsUserContext : AbstractUserContext { public string UserID { get; set; } public string Password { get; set; } }
    [Serializable] public class GuestUserContext : AbstractUserContext { }
    [Serializable] public class LocalMachineUserContext : AbstractUserContext { }
    [Serializable] public class WindowsLoginUserContext : AbstractUserContext { public string AccountName { get; set; } }
    [Serializable] public class SecuredUserContext : AbstractUserContext { public string SecuredKey { get; set; } }

    public enum UserIdentifierType { Username }

    [Serializable]
    public class ImpersonateUserContext : AbstractUserContext
    {
        public UserIdentifierType Type { get; set; }
        public string Identifier { get; set; }
        public AbstractUserContext RealUserContext { get; set; }
        public DisplayType DisplayType { get; set; }
    }

    [Serializable]
    public class WebHostWrappedUserContext : AbstractUserContext
    {
        public AbstractUserContext WrappedUserContext { get; set; }
        public string CallingIP { get; set; }
    }

    /// <summary>Detail of the FaultException the platform's services throw.</summary>
    [Serializable]
    public class FrameworkFault
    {
        public int ErrorCode { get; set; }
        public string Message { get; set; }
    }

    public enum ServerType { Studio, Portal }
}
