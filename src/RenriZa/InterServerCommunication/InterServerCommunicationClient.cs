/*
 * Asks a remote server for its portal base URL over WCF, using a basic-HTTP channel factory shared
 * by all calls to create one proxy per call. Any failure of the call is logged and returned as
 * null. The proxy is closed afterwards, or aborted if it has faulted.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace RenriZa.InterServerCommunication
{
	public static class InterServerCommunicationClient
	{
		/// <summary>
		/// Built on first use and then reused for every later proxy.
		/// </summary>
		private static IChannelFactory<IInterserverCommunication> factory;
		private static DecisionsFramework.Log log = new DecisionsFramework.Log(typeof(InterServerCommunicationClient));

		public static String GetPortalBaseUrl(String serverAddress)
		{
			if (String.IsNullOrEmpty(serverAddress))
				throw new ArgumentNullException("serverAddress");

			IInterserverCommunication proxy = GetInterserverCommunicationProxy(serverAddress);

			try
			{
				return proxy.GetPortalBaseUrl();
			}
			catch (Exception e)
			{
				log.LogError(typeof(InterServerCommunicationClient), e, String.Format("error calling GetPortalBaseUrl api for server address: " + serverAddress));
				// Remote faults and transport errors both yield null here instead of propagating.
				return null;
			}
			finally
			{
				CloseProxy((ICommunicationObject)proxy);
			}
		}

		private static void CloseProxy(ICommunicationObject proxy)
		{
			if (proxy == null)
				throw new ArgumentNullException("proxy");

			// A faulted channel cannot close cleanly, so it is aborted; close or abort failures
			// are only logged so they don't replace the call's result.
			if (proxy.State == CommunicationState.Faulted)
			{
				try
				{
					proxy.Abort();
				}
				catch (Exception e)
				{
					log.LogError(typeof(InterServerCommunicationClient), e, "error aborting faulted proxy");
				}
			}
			else
			{
				try
				{
					proxy.Close();
				}
				catch (Exception e)
				{
					log.LogError(typeof(InterServerCommunicationClient), e, "error closing proxy");
				}
			}
		}

		private static IInterserverCommunication GetInterserverCommunicationProxy(String serverAddress)
		{
			String url = GetInterserverCommunicationUrl(serverAddress);
			log.LogDebug(null, "creating proxy '{0}'", url);
			return GetInterserverCommunicationFactory().CreateChannel(new EndpointAddress(url));
		}

		private static IChannelFactory<IInterserverCommunication> GetInterserverCommunicationFactory()
		{
			if (factory == null)
			{
				// Raising MaxReceivedMessageSize keeps the binding's default size limit from
				// rejecting large responses.
				factory = new ChannelFactory<IInterserverCommunication>(new BasicHttpBinding() { MaxReceivedMessageSize = int.MaxValue });
			}

			return factory;
		}

		public static String GetInterserverCommunicationUrl(String serverAddress)
		{
			// serverAddress is inserted verbatim as the host, with an optional port, of a
			// plain-HTTP URL with a fixed path.
			return String.Format("http://{0}/decisions/InterServerCommunication", serverAddress);
		}
	}
}
