/*
 * Keeps one lazily created instance of each of six service clients in private static fields and
 * hands them out through read-only static properties. Each getter builds its client on first read
 * and returns that same cached object afterwards, so no call order is needed.
 */
using DecisionsFramework.Design.Flow.Service.Execution;
using DecisionsFramework.Design.Report.Service;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;

namespace RenriZa
{
    /// <summary>
    /// A central class to store singletons of soap clients to decisions service. Saves having to recreate new instances per each user request.
    /// </summary>
    public static class ServiceHolder
    {
        /// <summary>
        /// Stays null until the property below is first read.
        /// </summary>
        private static FlowExecutionServiceClient flowExecutionService;
        public static FlowExecutionServiceClient FlowExecutionServiceClient
        {
            // The assignment inside ?? runs only while the field is null, so the first read
            // creates the client and stores it for later reads.
            get { return flowExecutionService ?? (flowExecutionService = new FlowExecutionServiceClient()); }
        }

        /// <summary>
        /// Follows the same create-on-first-read pattern as the flow execution client.
        /// </summary>
        private static RuleExecutionServiceClient ruleExecutionService;
        public static RuleExecutionServiceClient RuleExecutionServiceClient
        {
            get { return ruleExecutionService ?? (ruleExecutionService = new RuleExecutionServiceClient()); }
        }


        private static ReportViewServiceClient reportViewService;
        public static ReportViewServiceClient ReportViewServiceClient
        {
            get { return reportViewService ?? (reportViewService = new ReportViewServiceClient()); }
        }

        private static AccountServiceClient accountServiceClient;
        public static AccountServiceClient AccountServiceClient
        {
            get { return accountServiceClient ?? (accountServiceClient = new AccountServiceClient()); }
        }
        
        private static FolderServiceClient folderService;
        public static FolderServiceClient FolderServiceClient
        {
            get { return folderService ?? (folderService = new FolderServiceClient()); }
        }

        private static ConfigurationStorageServiceClient configurationStorageService;
        public static ConfigurationStorageServiceClient ConfigurationStorageServiceClient
        {
            // No code here resets a field to null, so each created client is kept for the life of
            // the process.
            get { return configurationStorageService ?? (configurationStorageService = new ConfigurationStorageServiceClient()); }
        }


    }
}
