/*
 * WCF service contract exposing one operation that returns the portal base URL string.
 */
using System.ServiceModel;

namespace RenriZa.InterServerCommunication
{
	[ServiceContract]
	public interface IInterserverCommunication
	{
		[OperationContract]
		string GetPortalBaseUrl();
	}
}
