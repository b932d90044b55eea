/*
 * WCF contract, internal to the assembly, through which callers read the server configuration, ask
 * about instances, their users and hosting servers by email or name, and obtain secured
 * user-context keys and portal URLs for a named instance.
 */
using System.ServiceModel;
using DecisionsFramework.ServiceLayer.Services.ServerManagement;
using DecisionsFramework.Utilities.Logging;

namespace RenriZa.ServerConfiguration
{
    [ServiceContract]
    internal interface IServerConfigurationService
    {
        [OperationContract]
        ServerConfiguration GetConfiguration();

        [OperationContract]
        bool CheckAccountIsInstanceUser(string userEmail);

        [OperationContract]
        string[] GetRunningUserInstances(string userEmail);

        [OperationContract]
        Server[] GetServersHostingInstanceByName(string instanceName);

        [OperationContract]
        string CreateSecuredUserContextKey(string emailAddress, string instanceName);

        [OperationContract]
        string MakePortalUrlOnServer(string serverName, string instanceName, string relativeUrl);
    }
}
