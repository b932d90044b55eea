// Stand-in for the platform's server: one in-memory store that the service clients answer from,
// filled at first use from the seed data file (SeedData.xml, embedded). Every answer is computed
// from the store and the call's arguments; a bad credential or an unknown session fails with the
// platform's FaultException<FrameworkFault>.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using DecisionsFramework.Design;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.Groups;
using DecisionsFramework.ServiceLayer.Services.Portal;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework
{
    public static partial class StandInServer
    {
        public const string GuestAccountId = "GUEST ACCOUNT";
        private const string SystemAccountId = "SYSTEM";

        private static readonly object sync = new object();
        private static XElement seed;
        private static readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
        private static readonly Dictionary<string, List<DataPair>> pendingEvents = new Dictionary<string, List<DataPair>>();
        private static readonly Dictionary<string, HashSet<string>> eventSubscriptions = new Dictionary<string, HashSet<string>>();
        private static readonly Dictionary<string, Dictionary<string, string>> testTokens = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>For the service calls whose job is not joined to the stand-in yet.</summary>
        public static NotImplementedException NotJoined()
        {
            return new NotImplementedException("The stand-in server does not answer this call yet.");
        }

        internal static XElement Seed
        {
            get
            {
                lock (sync)
                {
                    if (seed == null)
                        using (var stream = typeof(StandInServer).Assembly.GetManifestResourceStream("DecisionsFramework.SeedData.xml"))
                            seed = XElement.Load(stream);
                    return seed;
                }
            }
        }

        internal static FaultException<FrameworkFault> Fault(int code, string message)
        {
            return new FaultException<FrameworkFault>(new FrameworkFault { ErrorCode = code, Message = message }, message);
        }

        internal static IEnumerable<XElement> AccountElements { get { return Seed.Element("Accounts").Elements("Account"); } }

        internal static XElement FindAccount(string accountId)
        {
            return AccountElements.FirstOrDefault(a => string.Equals((string)a.Attribute("id"), accountId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The id of the account a user context stands for; a context that proves nothing fails.</summary>
        internal static string ResolveAccountId(AbstractUserContext context)
        {
            var wrapped = context as WebHostWrappedUserContext;
            if (wrapped != null) return ResolveAccountId(wrapped.WrappedUserContext);
            var impersonate = context as ImpersonateUserContext;
            if (impersonate != null) { ResolveAccountId(impersonate.RealUserContext); return impersonate.Identifier; }
            if (context is LocalMachineUserContext) return SystemAccountId;
            if (context is GuestUserContext)
            {
                if (FindAccount(GuestAccountId) == null) throw Fault(30001, "The guest account is not enabled");
                return GuestAccountId;
            }
            var password = context as PasswordCredentialsUserContext;
            if (password != null)
            {
                var account = FindAccount(password.UserID);
                if (account == null || (string)account.Attribute("password") != password.Password || (string)account.Attribute("password") == null)
                    throw Fault(30002, "Invalid user name or password");
                if ((bool?)account.Attribute("IsConfirmed") == false || (bool?)account.Attribute("IsActive") == false)
                    throw Fault(30011, "The account is not confirmed or not active");
                return (string)account.Attribute("id");
            }
            var session = context as SessionUserContext;
            if (session != null)
            {
                lock (sync)
                {
                    string accountId;
                    if (session.SessionValue != null && sessions.TryGetValue(session.SessionValue, out accountId)) return accountId;
                }
                throw Fault(30003, "Invalid or expired session");
            }
            var secured = context as SecuredUserContext;
            if (secured != null) return CheckSecuredKey(secured.SecuredKey);
            var windows = context as WindowsLoginUserContext;
            if (windows != null && FindAccount(windows.AccountName) != null) return (string)FindAccount(windows.AccountName).Attribute("id");
            throw Fault(30002, "The user context could not be authenticated");
        }

        /// <summary>Checks a key made by the Service Host Manager ("email|instance|expiry ticks|signature").</summary>
        private static string CheckSecuredKey(string key)
        {
            string[] parts = (key ?? "").Split('|');
            if (parts.Length == 4)
            {
                string payload = string.Join("|", parts, 0, 3);
                using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes((string)Seed.Element("SecuredKeySecret"))))
                {
                    string signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(payload)));
                    long expiry;
                    if (signature == parts[3] && long.TryParse(parts[2], out expiry) && expiry > DateTime.UtcNow.Ticks && FindAccount(parts[0]) != null)
                        return (string)FindAccount(parts[0]).Attribute("id");
                }
            }
            throw Fault(30002, "Invalid secured user key");
        }

        /// <summary>Keeps a token that a request in unit-testing mode reports, under its test context.</summary>
        internal static void AddTestToken(string testContextId, string token, string value)
        {
            lock (sync)
            {
                Dictionary<string, string> tokens;
                if (!testTokens.TryGetValue(testContextId ?? "", out tokens)) testTokens[testContextId ?? ""] = tokens = new Dictionary<string, string>();
                tokens[token] = value;
            }
        }

        internal static SessionUserContext StartSession(AbstractUserContext context)
        {
            string accountId = ResolveAccountId(context);
            var bytes = new byte[16];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(bytes);
            string value = BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
            lock (sync) sessions[value] = accountId;
            return new SessionUserContext { SessionValue = value };
        }

        internal static void EndSession(string sessionValue)
        {
            lock (sync) if (sessionValue != null) sessions.Remove(sessionValue);
        }

        internal static Account ToAccount(string accountId)
        {
            var element = AccountElement(accountId);
            var account = new Account { EmailAddress = accountId, AuthenticationType = UserAuthenticationType.UsernameandPassword, CanUsePortal = true, IsActive = true, IsConfirmed = true };
            Fill(account, element);
            return account;
        }

        internal static Group[] GroupsOf(string accountId)
        {
            var element = FindAccount(accountId);
            string groups = element == null ? (accountId == SystemAccountId ? "ADMINISTRATORS GROUP" : "") : (string)element.Attribute("groups") ?? "";
            return groups.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(g => new Group { GroupId = g, EntityName = g,
                DefaultUrlParameters = Seed.Element("Groups").Elements("Group").Where(e => (string)e.Attribute("id") == g).Select(e => (string)e.Attribute("DefaultUrlParameters")).FirstOrDefault() }).ToArray();
        }

        internal static DesignerSettings GetDesignerSettings()
        {
            var settings = new DesignerSettings();
            Fill(settings, Seed.Element("DesignerSettings"));
            return settings;
        }

        /// <summary>Keeps the designer settings and raises DesignerSettings.Saved for the subscribed event sessions.</summary>
        internal static void SaveDesignerSettings(DesignerSettings settings)
        {
            lock (sync)
            {
                Seed.Element("DesignerSettings").SetAttributeValue("StudioTechnology", settings.StudioTechnology);
                Seed.Element("DesignerSettings").SetAttributeValue("DefaultDesignFolder", settings.DefaultDesignFolder);
            }
            RaiseEvent("DesignerSettings.Saved", settings);
        }

        internal static Group[] AllGroups()
        {
            return AccountElements.SelectMany(a => GroupsOf((string)a.Attribute("id"))).GroupBy(g => g.GroupId).Select(g => g.First()).ToArray();
        }

        internal static PortalSettings GetPortalSettings()
        {
            var settings = new PortalSettings();
            Fill(settings, Seed.Element("PortalSettings"));
            return settings;
        }

        internal static bool IsPortalLocked(string accountId)
        {
            var element = FindAccount(accountId);
            return element != null && (bool?)element.Attribute("portalLocked") == true;
        }

        internal static FolderPermission GetFolderPermission(string folderId, string accountId)
        {
            var folder = Seed.Element("Folders").Elements("Folder").FirstOrDefault(f => (string)f.Attribute("id") == folderId);
            if (folder == null) throw Fault(30005, "No folder was found with id " + folderId);
            var grant = folder.Elements("Permission").FirstOrDefault(p => string.Equals((string)p.Attribute("account"), accountId, StringComparison.OrdinalIgnoreCase));
            return grant == null ? FolderPermission.None : (FolderPermission)Enum.Parse(typeof(FolderPermission), (string)grant.Attribute("rights"));
        }

        internal static bool IsAssigned(string accountId, string assignmentId)
        {
            var assignment = Seed.Element("Assignments").Elements("Assignment").FirstOrDefault(a => (string)a.Attribute("id") == assignmentId);
            if (assignment == null) throw Fault(30006, "No assignment was found with id " + assignmentId);
            return ((string)assignment.Attribute("accounts") ?? "").Split(';').Contains(accountId, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>Sets the object's properties from the element's attributes of the same names.</summary>
        private static void Fill(object target, XElement element)
        {
            foreach (var attribute in element.Attributes())
            {
                PropertyInfo property = target.GetType().GetProperty(attribute.Name.LocalName);
                if (property == null) continue;
                Type type = property.PropertyType;
                object value = type == typeof(string[]) ? attribute.Value.Split(';')
                    : type == typeof(byte[]) ? Convert.FromBase64String(attribute.Value)
                    : type == typeof(TimeSpan) ? TimeSpan.Parse(attribute.Value, System.Globalization.CultureInfo.InvariantCulture)
                    : type.IsEnum ? Enum.Parse(type, attribute.Value)
                    : Convert.ChangeType(attribute.Value, type, System.Globalization.CultureInfo.InvariantCulture);
                property.SetValue(target, value, null);
            }
        }

        // Client events: a registered session long-polls for the events it subscribed to.
        internal static void RegisterEventSession(string sessionId)
        {
            lock (sync) { pendingEvents[sessionId] = new List<DataPair>(); eventSubscriptions[sessionId] = new HashSet<string>(); }
        }

        internal static void UnregisterEventSession(string sessionId)
        {
            lock (sync) { pendingEvents.Remove(sessionId); eventSubscriptions.Remove(sessionId); Monitor.PulseAll(sync); }
        }

        internal static void Subscribe(string sessionId, IEnumerable<string> eventIds, bool subscribe)
        {
            lock (sync)
            {
                HashSet<string> set;
                if (!eventSubscriptions.TryGetValue(sessionId, out set)) throw Fault(30007, "Event session is not registered");
                foreach (string id in eventIds) if (subscribe) set.Add(id); else set.Remove(id);
            }
        }

        /// <summary>Queues an event for every session subscribed to it and wakes the waiting pollers.</summary>
        public static void RaiseEvent(string eventId, object value)
        {
            lock (sync)
            {
                foreach (var subscription in eventSubscriptions.Where(s => s.Value.Contains(eventId)))
                    pendingEvents[subscription.Key].Add(new DataPair(eventId, value));
                Monitor.PulseAll(sync);
            }
        }

        internal static DataPair[] WaitForEvents(string sessionId, int waitTimeSecs)
        {
            DateTime until = DateTime.UtcNow.AddSeconds(waitTimeSecs);
            lock (sync)
            {
                while (true)
                {
                    List<DataPair> queue;
                    if (!pendingEvents.TryGetValue(sessionId, out queue)) throw Fault(30007, "Event session is not registered");
                    if (queue.Count > 0)
                    {
                        var events = queue.ToArray();
                        queue.Clear();
                        return events;
                    }
                    TimeSpan left = until - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero) return new DataPair[0];
                    Monitor.Wait(sync, left);
                }
            }
        }
    }
}
