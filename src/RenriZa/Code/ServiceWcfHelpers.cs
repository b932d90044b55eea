/*
 * Gives pages one place to obtain framework service clients and the current user's context. Each
 * ServicesHolder property constructs a new client on every read, so callers own each instance they
 * receive and two reads never share one. UserContextHolder takes the user context from the
 * DecisionsIdentity of the current request's principal.
 */
using RenriZa.ServerConfiguration;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using DecisionsFramework.ServiceLayer.Services.Comment;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Document;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.Portal;
using System.ServiceModel;
using System.Web;

namespace RenriZa.Code
{
    /// <summary>
    /// Keeps no state: each property builds its client on demand.
    /// </summary>
    public static class ServicesHolder
    {
        /// <summary>
        /// Service name strings; only CLIENT_EVENTS_SERVICE is visible outside the class.
        /// </summary>
        private const string FOLDER_SERVICE = "FolderService";
        private const string ACCOUNT_SERVICE = "AccountService";
        public const string CLIENT_EVENTS_SERVICE = "ClientEventsService";
        private const string CONFIGURATION_STORAGE_SERVICE = "ConfigurationStorage";
        private const string FLOW_EXECUTION_SERVICE = "FlowExecutionService";
        private const string REPORT_VIEW_SERVICE = "ReportViewService";
        private const string FRAMEWORK_UNIT_TEST_SERVICE = "FrameworkUnitTestService";
        private const string FLOW_RULE_EXECUTION_API_SERVICE = "FlowRuleExecutionAPIService";

        /// <summary>
        /// Every read returns a fresh client, so keep the returned object in a local variable when
        /// several calls should go through one client.
        /// </summary>
        public static DecisionsFramework.Design.Flow.Service.Execution.FlowExecutionServiceClient FlowExecutionServiceClient { get { return new DecisionsFramework.Design.Flow.Service.Execution.FlowExecutionServiceClient(); } }
        public static DecisionsFramework.Design.Report.Service.ReportViewServiceClient ReportViewServiceClient { get { return new DecisionsFramework.Design.Report.Service.ReportViewServiceClient(); } }

        public static DecisionsFramework.ServiceLayer.Services.Accounts.AccountServiceClient AccountServiceClient { get { return new DecisionsFramework.ServiceLayer.Services.Accounts.AccountServiceClient(); } }
        public static DecisionsFramework.ServiceLayer.Services.Assignments.AssignmentServiceClient AssignmentServiceClient { get { return new DecisionsFramework.ServiceLayer.Services.Assignments.AssignmentServiceClient(); } }
        public static DecisionsFramework.ServiceLayer.Services.Folder.FolderServiceClient FolderServiceClient { get { return new DecisionsFramework.ServiceLayer.Services.Folder.FolderServiceClient(); } }
        public static DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageServiceClient ConfigurationStorageServiceClient { get { return new DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageServiceClient(); } }
        public static DecisionsFramework.ServiceLayer.Services.Comment.CommentServiceClient CommentServiceClient { get { return new DecisionsFramework.ServiceLayer.Services.Comment.CommentServiceClient(); } }
        /// <summary>
        /// This property and the two after it drop the Client suffix from their names but still
        /// return new client objects.
        /// </summary>
        public static DecisionsFramework.ServiceLayer.Services.ClientEvents.ClientEventsServiceClient ClientEventsService { get { return new DecisionsFramework.ServiceLayer.Services.ClientEvents.ClientEventsServiceClient(); } }
        public static DecisionsFramework.ServiceLayer.Services.Document.DocumentServiceClient DocumentServiceClient { get { return new DecisionsFramework.ServiceLayer.Services.Document.DocumentServiceClient(); } }
        public static DecisionsFramework.Utilities.FrameworkUnitTests.FrameworkUnitTestServiceClient FrameworkUnitTestService { get { return new DecisionsFramework.Utilities.FrameworkUnitTests.FrameworkUnitTestServiceClient(); } }    
        public static DecisionsFramework.ServiceLayer.Services.APIService.FlowRuleExecutionAPIServiceClient FlowRuleExecutionAPIService { get { return new DecisionsFramework.ServiceLayer.Services.APIService.FlowRuleExecutionAPIServiceClient(); } }
        public static DecisionsFramework.ServiceLayer.Services.Support.SupportServiceClient SupportService { get { return new DecisionsFramework.ServiceLayer.Services.Support.SupportServiceClient(); } }
    }
    /// <summary>
    /// Non-static class, used through its static method.
    /// </summary>
    public class UserContextHolder {
        /// <summary>
        /// Returns the context held by the current request's DecisionsIdentity, the value that can
        /// be replaced through its UserContext property.
        /// </summary>
        public static DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext GetCurrentUserContext() {
            if(System.Web.HttpContext.Current != null && System.Web.HttpContext.Current.User != null) {
                if(System.Web.HttpContext.Current.User.Identity is DecisionsIdentity) { 
                    DecisionsIdentity ident = (DecisionsIdentity) ((DecisionsPrincipal) System.Web.HttpContext.Current.User).Identity;
                    return ident.UserContext;
                }
            }
            // Requests with no HttpContext, no user, or an identity of another type get null,
            // which callers must handle.
            return null;
        }
    }
}
