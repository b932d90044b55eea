/*
 * Calls a remote server-configuration service over WCF, building a fresh channel from one shared
 * ChannelFactory for each call and releasing it in a finally block through HandleProxyState. The
 * server configuration is kept in a static cache. The cache is read without locking when it is
 * filled, and fetched under a lock when it is empty or the caller bypasses it. An unreachable
 * endpoint is rethrown as a plain Exception with a fixed message, except in GetServerConfiguration
 * when throwIfError is false.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Services.ServerManagement;

namespace RenriZa.ServerConfiguration {
	public class ServerConfigurationClient {
		private static ChannelFactory<IServerConfigurationService> factory;
		private static ServerConfiguration serverConfig;
		private static object serverConfigLock = new object();
		private static Log log = new Log(typeof(ServerConfigurationClient));

		public static ServerConfiguration GetServerConfiguration() {
			return GetServerConfiguration(false);
		}
		public static ServerConfiguration GetServerConfiguration(bool ignoreCache, bool throwIfError = true) {
			// The field is copied to a local so the null check and the return use the same value
			// even if another thread clears the cache in between.
			var cached = serverConfig;
			if (!ignoreCache && cached != null)
				return cached;
			lock (serverConfigLock){
				// Bypassing the cache discards the old value first, so a failed fetch with
				// throwIfError false leaves the cache empty and returns null rather than stale
				// data.
				if (ignoreCache)
					serverConfig = null;
				if (serverConfig == null) {
					IServerConfigurationService proxy = CreateProxy();
					try {
						try {
							serverConfig = proxy.GetConfiguration();
						}
						catch (EndpointNotFoundException) {
							log.LogInfo(typeof(ServerConfigurationClient), "Unable to connect to Service Host Manager");
							if (throwIfError)
								throw new Exception("Unable to connect to Service Host Manager");
						}
					}
					finally {
						HandleProxyState(proxy);
					}

					// Throws only when the fetch yielded null and throwIfError is true; otherwise
					// the null result is cached as null and returned.
					if (serverConfig == null & throwIfError)
						throw new Exception("GetServerConfiguration api returned null");
				}
				// Returned under the lock: another caller that ignores the cache empties it.
				return serverConfig;
			}
		}

		/// <summary>
		/// Clears without taking the lock, so the next GetServerConfiguration call fetches again.
		/// </summary>
		public static void ClearServerConfigurationCache() => serverConfig = null;


		private static IServerConfigurationService CreateProxy() => GetFactory().CreateChannel();
		/// <summary>
		/// Each call opens its own channel. Only EndpointNotFoundException is translated, so other
		/// service faults reach the caller unchanged.
		/// </summary>
		public static bool CheckAccountIsInstanceUser(string userEmail) {
			var proxy = CreateProxy();
			try {
				return proxy.CheckAccountIsInstanceUser(userEmail);
			}
			catch (EndpointNotFoundException) {
				throw new Exception("Unable to connect to Service Host Manager");
			}
			finally {
				HandleProxyState(proxy);
			}
		}

		public static String[] GetRunningUserInstances(String userEmail){
			var proxy = CreateProxy();
			try {
				return proxy.GetRunningUserInstances(userEmail);
			}
			catch (EndpointNotFoundException) {
				throw new Exception("Unable to connect to Service Host Manager");
			}
			finally {
				HandleProxyState(proxy);
			}
		}

		public static Server[] GetServersHostingInstanceByName(string instanceName){
			var proxy = CreateProxy();
			try {
				return proxy.GetServersHostingInstanceByName(instanceName);
			}
			catch (EndpointNotFoundException) {
				throw new Exception("Unable to connect to Service Host Manager");
			}
			finally {
				HandleProxyState(proxy);
			}
		}

		internal static string CreateSecuredUserContextKey(string emailAddress, string instanceName){
			var proxy = CreateProxy();
			try {
				return proxy.CreateSecuredUserContextKey(emailAddress,instanceName);
			}
			catch (EndpointNotFoundException) {
				throw new Exception("Unable to connect to Service Host Manager");
			}
			finally {
				HandleProxyState(proxy);
			}
		}
		internal static string MakePortalUrlOnServer(String serverName, String instanceName, String relativeUrl){
			var proxy = CreateProxy();
			try {
				return proxy.MakePortalUrlOnServer(serverName, instanceName, relativeUrl);
			}
			catch (EndpointNotFoundException) {
				throw new Exception("Unable to connect to Service Host Manager");
			}
			finally {
				HandleProxyState(proxy);
			}
		}



		/// <summary>
		/// One factory is built lazily and shared by all calls. Its binding and address are the
		/// "ServiceHostManager" client endpoint of Web.config.
		/// </summary>
		private static ChannelFactory<IServerConfigurationService> GetFactory() {
			if (factory == null)
				factory = new ChannelFactory<IServerConfigurationService>("ServiceHostManager");
			return factory;
		}
		/// <summary>
		/// A faulted channel cannot be closed gracefully, so it is aborted. Otherwise Close waits
		/// up to five seconds. Both calls swallow exceptions so cleanup never replaces the result
		/// or exception of the service call.
		/// </summary>
		private static void HandleProxyState(IServerConfigurationService proxy) {
			if (((ICommunicationObject)proxy).State == CommunicationState.Faulted) {
				try {
					((ICommunicationObject)proxy).Abort();
				} catch (Exception) {
				}
			} else {
				try {
					((ICommunicationObject)proxy).Close(TimeSpan.FromSeconds(5));
				} catch (Exception) {
				}
			}
		}
	}
}
