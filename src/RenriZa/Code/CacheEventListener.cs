/*
 * Keeps one background thread per process that registers a client-event session with the event
 * service and then long-polls it forever, dispatching each event to the handler stored under its
 * name. RegisterEventListeners starts the thread. ListenEvents waits ten seconds and registers
 * through RegisterSession, which fills the handler table and subscribes to its names. It then
 * loops on WaitForEvents. The handlers refresh designer settings or clear the server-configuration
 * cache. One LocalMachineUserContext is cached per instance name, so registration, polling and
 * UnRegisterSession all share the same ClientEventSessionId; lockObj guards thread start-up and
 * that cache.
 */
using DecisionsFramework;
using DecisionsFramework.Design;
using DecisionsFramework.ServiceLayer.Services.ClientEvents;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities.Data;
using RenriZa;
using RenriZa.ServerConfiguration;
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using DecisionsFramework.Utilities.Net;
using System.Web;
using DecisionsFramework.ServiceLayer.Services.Environment;

namespace RenriZa.Code
{
   public static class CacheEventListener
   {
      static Log log = new Log("CacheEventListener");
      static string ReportRefreshEventId = "ReportRefreshEvent";
      /// <summary>
      /// Counts failed registrations for the whole process and is never reset here, so the retry
      /// budget in RegisterSession is spent only once.
      /// </summary>
      static int failedCount = 0;
      static DateTime lastHeartBeat = DateTime.Now;
      static DateTime lastWakeUp = DateTime.Now;
      static Boolean isPollingEnabled = true;
      private static Boolean IsSHMAvailable = true;

      static SyncDictionary<string, LocalMachineUserContext> localMachineUserContextsCache = new SyncDictionary<String, LocalMachineUserContext>(); // Maintains a map from each instance to a LocalMachineUserContext
      /// <summary>
      /// Maps event names to handlers; its keys are exactly the names subscribed to, polled for and
      /// unsubscribed, so adding an entry in DelegateEvents changes all three.
      /// </summary>
      static SyncDictionary<string, Action<object>> eventsDictionary = new SyncDictionary<String, Action<object>>();
      /// <summary>
      /// Serializes thread start-up in RegisterEventListeners and context creation in
      /// GetLocalMachineContext.
      /// </summary>
      static private object lockObj = new object();

      internal static void RegisterEventListeners()
      {
         // The flag is set only once a session registers; until then a call starts a thread only
         // when no earlier one is still running.
         if (!listenerStarted)
         {
            lock (lockObj)
            {
               // Checked again under the lock so two concurrent callers cannot both start a
               // thread; a thread still sleeping or retrying registration counts as alive and
               // blocks a new one.
               if (!listenerStarted && (listenerThread == null || !listenerThread.IsAlive))
               {
                  // HttpContext.Current is per thread, so the caller's context is captured here
                  // and assigned on the new thread, where code that reads HttpContext.Current then
                  // sees the request that started the listener.
                  HttpContext currentHttpContext = HttpContext.Current;
                  ThreadStart ts = new ThreadStart(() =>
                  {
                     HttpContext.Current = currentHttpContext;

                        ListenEvents();
                  });
                  Thread t = new Thread(ts);
                  listenerThread = t;
                  t.Start();
               }
            }
         }
      }



      /// <summary>
      /// Becomes true only after a successful registration and is never cleared here, so from then
      /// on RegisterEventListeners does nothing.
      /// </summary>
      static bool listenerStarted = false;
      static Thread listenerThread;

        static void ListenEvents()
        {
            // The check comes after the delay so that a thread which finds another one already
            // registered during its wait exits without registering a second session.
            Thread.Sleep(TimeSpan.FromSeconds(10));
            if (listenerStarted)
                return;

            log.LogDebug(null, "Starting to listen for events");

            string currentInstance = null;
            var currentConfiguration = ServerConfigurationClient.GetServerConfiguration(false, false);

            if (currentConfiguration != null)
            {
                currentInstance = currentConfiguration.DefaultInstanceName;
                // When registration gives up, the thread ends and listenerStarted stays false, so
                // a later RegisterEventListeners call can start a fresh thread.
                bool sessionRegistered = RegisterSession(currentInstance);
                if (sessionRegistered)
                {
                    listenerStarted = true;
                    // Never exits; each pass blocks for up to 45 seconds in WaitForEvents and then
                    // polls again.
                    while (true)
                    {
                        try
                        {
                            ServiceClientsAspNetHelper.Setup(currentInstance);
                            // The context is cached per instance, so every poll uses the session
                            // id that was registered.
                            LocalMachineUserContext context = GetLocalMachineContext(currentInstance);
                            // Fills the handler table only when it is empty, so after registration
                            // this call changes nothing.
                            DelegateEvents(currentInstance);
                            WaitForEventServiceClient ws = new WaitForEventServiceClient();
                            String[] eventIds = eventsDictionary.Keys.ToArray();
                            DataPair[] events = ws.WaitForEvents(context, context.ClientEventSessionId, additionalEvents: new string[] { }, eventIds, waitTimeSecs: 45);
                            if (events != null)
                            {
                                foreach (var eventPair in events)
                                {
                                    // Events with no handler in the table are ignored.
                                    if (eventsDictionary.ContainsKey(eventPair.Name))
                                    {
                                        eventsDictionary[eventPair.Name].Invoke(eventPair.OutputValue);
                                    }
                                }
                            }
                        }
                        catch (CommunicationException)
                        {
                            
                            // Only communication failures set this flag and pause for ten seconds;
                            // nothing here sets it back to true. Other exceptions are logged and
                            // the loop polls again at once.
                            IsSHMAvailable = false;
                            Thread.Sleep(10000); // Delay to prevent a potential busy loop
                        }
                        catch (Exception ex)
                        {
                            log.LogErrorFilteredForDuplicates(null, "Error in getting events : " + ex.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Registers the session and its event subscriptions, returning true on success. On any
        /// failure it waits 30 seconds, unregisters and calls itself again while failedCount is 0
        /// to 10. That allows at most 11 retries, 12 attempts and 330 seconds of waiting per
        /// process, after which a failure returns false at once.
        /// </summary>
        static bool RegisterSession(String currentInstance)
        {
            try
            {
                ServiceClientsAspNetHelper.Setup(currentInstance);
                LocalMachineUserContext context = GetLocalMachineContext(currentInstance);
                ClientEventsServiceClient cesc = new ClientEventsServiceClient();
                cesc.RegisterSession(context, context.ClientEventSessionId);

                RegisterEvents(context, currentInstance);
                return true;
            }
            catch (Exception)
            {
                if (failedCount <= 10)
                {
                    failedCount++;
                    Thread.Sleep(TimeSpan.FromSeconds(30));
                    // Failures here are swallowed, so the retry always follows; because the
                    // context is cached, the same session id is cleaned up and then registered
                    // again.
                    UnRegisterSession();
                    return RegisterSession(currentInstance);
                }
            }
            return false;
        }


        /// <summary>
        /// Looks up the instance name again and removes all subscriptions before the session
        /// itself. It does nothing when there is no server configuration and ignores any exception.
        /// </summary>
        public static void UnRegisterSession()
        {
            try
            {
                var currentConfiguration = ServerConfigurationClient.GetServerConfiguration(false, false);
                if (currentConfiguration != null)
                {
                    string currentInstance = currentConfiguration.DefaultInstanceName;

                    ServiceClientsAspNetHelper.Setup(currentInstance);
                    LocalMachineUserContext context = GetLocalMachineContext(currentInstance);
                    ServicesHolder.ClientEventsService.UnRegisterForEvents(context, context.ClientEventSessionId, eventsDictionary.Keys.ToArray());
                    ServicesHolder.ClientEventsService.UnRegisterSession(context, context.ClientEventSessionId);
                }
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Returns the cached context for the instance, creating one with a new random
        /// ClientEventSessionId when the entry is missing or null; the lock makes concurrent
        /// callers share a single context.
        /// </summary>
        static LocalMachineUserContext GetLocalMachineContext(string instanceName)
        {
            lock (lockObj)
            {
                if (localMachineUserContextsCache.ContainsKey(instanceName))
                    if (localMachineUserContextsCache[instanceName] != null)
                        return localMachineUserContextsCache[instanceName];

                var context = new LocalMachineUserContext();
                context.ClientEventSessionId = Guid.NewGuid().ToString();
                if (localMachineUserContextsCache.ContainsKey(instanceName))
                    localMachineUserContextsCache[instanceName] = context;
                else
                    localMachineUserContextsCache.Add(instanceName, context);
                return context;
            }
        }


        static void DelegateEvents(String instanceName)
        {
            // Filled once; later calls return here, so handlers capture the instanceName of the
            // first call.
            if (eventsDictionary.Count > 0)
                return;

            // Applies the settings to the instance name captured at fill time, whatever instance
            // the event came from.
            eventsDictionary.Add("DesignerSettings.Saved", (obj) => Helper.UpdateDesignerSettings(obj as DesignerSettings, instanceName));
            eventsDictionary.Add("DesignerSettings.Saved.FOR_INSTANCE", (obj) =>
            {
                InstanceAwareEventData eventData = obj as InstanceAwareEventData;
                // Event data of any other type is ignored; otherwise the settings are applied to
                // the instance named in the event.
                if (eventData != null)
                {
                    Helper.UpdateDesignerSettings(eventData.Value as DesignerSettings, eventData.InstanceName);
                }
            });
            eventsDictionary.Add("RefreshCurrentInstances", (obj) => ServerConfigurationClient.ClearServerConfigurationCache());
         }

         /// <summary>
         /// Fills the handler table before subscribing, so the subscribed names match those later
         /// polled for.
         /// </summary>
         static void RegisterEvents(AbstractUserContext context, string instanceName)
          {
             DelegateEvents(instanceName);
             ClientEventsServiceClient csws = new ClientEventsServiceClient();
             csws.RegisterForEvents(context, context.ClientEventSessionId, eventsDictionary.Keys.ToArray());
         }

    }
}
