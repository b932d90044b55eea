/*
 * Shared string keys, fixed identities, application directory names and numeric error codes used
 * by the web layer for request parameters, configuration lookups and guest or group checks.
 */
using System.Web;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Utilities;
using RenriZa.ServerConfiguration;




namespace Decisions.Web
{
    public static class Constants
    {
        /// <summary>
        /// Key read from ServerConfiguration.ConfigSettings by
        /// HtmlHelperExtensions.GetServiceFetcherUrl.
        /// </summary>
        public const string SERVICE_FETCHER_URL_KEY = "serviceFetcherUrl";
        public const string SESSION_ID_PARAM = "SessionID";
        public const string INSTANCE_NAME_PARAM = "InstanceName";
        public const string SECURED_USERKEY_PARAM = "SecuredUserKey";
        public const string SECURED_PASS_TO_SELECT_INSTANCE_PARAM = "SecuredPasswordToSelectInstance";
        /// <summary>
        /// Internal, unlike the other keys here, so only code in this assembly can use it.
        /// </summary>
        internal const string SECURED_USER_TO_SELECT_INSTANCE_PARAM = "SecuredUserToSelectInstance";
        public const string ENABLE_PROFILER = "EnableClientsProfiler";
        public const string PROFILER_INTERVAL = "ProfilerIntervalInSeconds";
        public const string GUEST_PARAM = "Guest";
        /// <summary>
        /// The guest identities are plain string IDs, separate from the GUEST_PARAM request
        /// parameter name above.
        /// </summary>
        public const string GUEST_USER_ID = "GUEST";
        public const string GUEST_ACCOUNT_ID = "GUEST ACCOUNT";
        public const string USER_ID_PARAM = "UserId";
        public const string PASSWORD_PARAM = "Password";
        public const string NAMED_SESSION_PARAM = "NamedSession";
        public const string AUTH_ID_PARAM = "AuthID";
        /// <summary>
        /// MakeInstancePortalUrl appends the same "HUI" segment as a literal, so changing this
        /// constant alone does not move those URLs.
        /// </summary>
        public const string MVC_APP_DIRECTORY = "HUI";
        public const string SL_APP_DIRECTORY = "SLUI";
        public const string SL_STUDIO_PATH = "StudioS";
        public const string STUDIO_PATH = "Studio";
        public const string DESIGNER_GROUP_ID = "DESIGNERS GROUP";
        public const string ADMINS_GROUP_ID = "ADMINISTRATORS GROUP";

        // Error code
        public const int ERROR_NULL_CONTEXT = 30000;
        /// <summary>
        /// The error codes run consecutively upward from 30000.
        /// </summary>
        public const int ERROR_USER_NOT_AUTHORIZED = 30001;
        public const int ERROR_INVALID_USER_AND_PASSWORD = 30002;
        public const int ERROR_INVALID_USER_SESSION = 30003;

    }
}
