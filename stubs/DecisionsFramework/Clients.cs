// Stand-in for the DecisionsFramework platform library: the service clients the web application
// calls. They run in-process against the stand-in server (StandInServer.cs) instead of calling the
// platform over HTTP; members whose job is not joined yet end in StandInServer.NotJoined().
using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework
{
    public partial class ServiceFetcherClient
    {
        /// <summary>
        /// Both calls drop the install type, so StandInServer answers the same list and file
        /// whatever type is asked for, whereas the platform client sends the type to the server.
        /// </summary>
        public FileInfoData[] GetDLLList(ServiceLayer.Services.ServiceManagement.InstallType type) { return StandInServer.WebDlls(); }
        public FileData GetDLL(string name, ServiceLayer.Services.ServiceManagement.InstallType type) { return StandInServer.WebDll(name); }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Accounts
{
    public partial class AccountServiceClient
    {
        public void CheckUserContext(AbstractUserContext userContext) { StandInServer.ResolveAccountId(userContext); }
        /// <summary>
        /// Only checkedContext is resolved; userContext and ipAddress are dropped in this stub,
        /// whereas the platform client sends both to the server with the call.
        /// </summary>
        public void CheckUserContextWithIpAddress(AbstractUserContext userContext, AbstractUserContext checkedContext, string ipAddress) { StandInServer.ResolveAccountId(checkedContext); }
        public void CheckUserContextWithIpAddressWithoutLogin(string ipAddress, AbstractUserContext userContext) { StandInServer.ResolveAccountId(userContext); }
        public SessionUserContext LoginUser(AbstractUserContext userContext) { return StandInServer.StartSession(userContext); }
        /// <summary>
        /// The IP address is dropped, so this gives the same session as LoginUser in this stub,
        /// whereas the platform client passes the address to the server.
        /// </summary>
        public SessionUserContext LoginUserWithIP(AbstractUserContext userContext, string ipAddress) { return StandInServer.StartSession(userContext); }
        public void Logout(SessionUserContext userContext) { StandInServer.EndSession(userContext.SessionValue); }
        public Account GetCurrentAccount(AbstractUserContext userContext) { return StandInServer.ToAccount(StandInServer.ResolveAccountId(userContext)); }
        public string GetCurrentAccountID(AbstractUserContext userContext) { return StandInServer.ResolveAccountId(userContext); }
        public AbstractUserContext GetContextFromJWTToken(string token) { throw StandInServer.NotJoined(); }
        public bool IsValidPassword(string password) { return StandInServer.IsValidPassword(password); }
        public void ChangeUserPassword(string userId, string oldPassword, string newPassword) { ChangePassword(new PasswordCredentialsUserContext { UserID = userId, Password = oldPassword }, oldPassword, newPassword); }
        /// <summary>
        /// oldPassword is not passed on here: the new password is set for whatever account the
        /// context resolves to, whereas the platform client sends both passwords to the server.
        /// </summary>
        public void ChangePassword(AbstractUserContext userContext, string oldPassword, string newPassword) { StandInServer.SetPassword(StandInServer.ResolveAccountId(userContext), newPassword); }
        public void ConfirmAccount(string confirmationCode) { StandInServer.ConfirmAccount(confirmationCode); }
        public Account GetAccountByConfirmationCode(string confirmationCode) { return StandInServer.GetAccountByConfirmationCode(confirmationCode); }
        public string GetSecurityQuestionForAccount(string userId) { return StandInServer.GetSecurityQuestion(userId); }
        public bool ConfirmSecurityAnswerForAccount(string userId, string answer) { return StandInServer.IsSecurityAnswer(userId, answer); }
        public void CheckSecurityAnswerAndSetPassword(string userId, string answer, string newPassword)
        {
            if (!StandInServer.IsSecurityAnswer(userId, answer)) throw StandInServer.Fault(30012, "Incorrect security answer");
            StandInServer.SetPassword(userId, newPassword);
        }
        public void SendResetPasswordLink(string userId) { StandInServer.SendResetPasswordLink(userId); }
        /// <summary>
        /// Only the account, groups and password reach StandInServer; address, company and phone
        /// are dropped, unlike the platform client, which sends them all.
        /// </summary>
        public void AddNewAccountWihtoutUserContext(Account account, string[] groups, string password, Address address, string company, string phone) { StandInServer.AddAccount(account, groups, password); }
        public void SendConfirmationEmailToAccount(string emailAddress) { StandInServer.SendConfirmationEmail(emailAddress); }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Accounts.ActiveDirectory
{
    public partial class ActiveDirectoryServicesClient
    {
        public ActiveDirectoryServerRegistration GetActiveDirectoryServerRegistationForUser(string accountName) { return null; } // no Active Directory server is registered here
        public void AddActiveDirectoryAccount(string accountName) { throw StandInServer.Fault(30013, "No Active Directory server is registered"); }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Folder
{
    public partial class FolderServiceClient
    {
        public BaseActionType GetActionByUniqueName(AbstractUserContext ctx, string actionUniqueName) { StandInServer.ResolveAccountId(ctx); return StandInServer.GetAction(actionUniqueName); }
        public EntityHeaderData GetEntityByID(AbstractUserContext ctx, string entityId) { StandInServer.ResolveAccountId(ctx); return StandInServer.EntityById(entityId); }
        public EntityHeaderData[] GetAllEntities(AbstractUserContext ctx, string folderId) { StandInServer.ResolveAccountId(ctx); return StandInServer.FolderEntities(folderId); }
        /// <summary>
        /// includeSubFolders, exactMatch, searchDescription and modifiedBy are not passed to
        /// StandInServer.Search, so they leave the result unchanged in this stub, whereas the
        /// platform client sends them to the server.
        /// </summary>
        public EntityHeaderData[] SearchEntities(AbstractUserContext ctx, string text, EntityTypeInfo[] types, bool includeSubFolders, bool includeHidden,
            string createdBy, DateTime? createdAfter, bool exactMatch, bool searchDescription, DateTime? modifiedAfter,
            string modifiedBy, string folderId, int? start, int? count)
        {
            StandInServer.ResolveAccountId(ctx);
            var found = StandInServer.Search(text, types == null ? null : Array.ConvertAll(types, t => t.EntityTypeName), includeHidden, createdBy, createdAfter, modifiedAfter, folderId);
            // Paging is done here on the whole result rather than by the server. With 10 hits,
            // start 4 and count 3 give the 5th to 7th hit, and a null count keeps every hit from
            // start on.
            return found.Skip(start ?? 0).Take(count ?? found.Length).ToArray();
        }
        public Folder[] GetMyFavorites(AbstractUserContext ctx) { return StandInServer.Favorites(StandInServer.ResolveAccountId(ctx)); }
        public FolderForTree[] GetMyRootFoldersForTree(AbstractUserContext ctx) { StandInServer.ResolveAccountId(ctx); return StandInServer.SubFolders(null); }
        public FolderForTree[] GetMyRecentFoldersForTree(AbstractUserContext ctx) { return StandInServer.RecentFolders(StandInServer.ResolveAccountId(ctx)); }
        public FolderForTree[] GetSubFoldersForTree(AbstractUserContext ctx, string folderId) { StandInServer.ResolveAccountId(ctx); return StandInServer.SubFolders(folderId); }
        public bool HasSubFoldersInTree(AbstractUserContext ctx, string folderId) { StandInServer.ResolveAccountId(ctx); return StandInServer.SubFolders(folderId).Length > 0; }
        public void AddFolderToFavorites(AbstractUserContext ctx, string folderId) { StandInServer.SetFavorite(StandInServer.ResolveAccountId(ctx), folderId, true); }
        public void RemoveFolderFromFavorites(AbstractUserContext ctx, string folderId) { StandInServer.SetFavorite(StandInServer.ResolveAccountId(ctx), folderId, false); }
        public Folder GetFolderByPath(AbstractUserContext ctx, string path) { StandInServer.ResolveAccountId(ctx); return StandInServer.GetFolderByPath(path); }
        /// <summary>
        /// Only the context is resolved; folderId and actionTypes go nowhere in this stub, whereas
        /// the platform client sends them to the server.
        /// </summary>
        public void GetFolderViewData(AbstractUserContext ctx, string folderId, EntityActionType[] actionTypes) { StandInServer.ResolveAccountId(ctx); }
        public BaseActionType[] GetGlobalActions(AbstractUserContext ctx, EntityActionType[] actionTypes) { StandInServer.ResolveAccountId(ctx); return StandInServer.Actions(actionTypes, true, null); }
        public BaseActionType[] GetActionsForAnyEntity(AbstractUserContext ctx, EntityActionType[] actionTypes, string entityType, string entityId) { StandInServer.ResolveAccountId(ctx); return StandInServer.Actions(actionTypes, false, entityType); }
        public string GetDescriptionForAnyEntity(AbstractUserContext ctx, string entityType, string entityId) { StandInServer.ResolveAccountId(ctx); return StandInServer.Description(entityId); }
        public FolderPermission GetAccountEffectivePermission(AbstractUserContext ctx, string folderId, string accountId) { StandInServer.ResolveAccountId(ctx); return StandInServer.GetFolderPermission(folderId, accountId); }
    }
}

namespace DecisionsFramework.ServiceLayer.Actions.Common
{
    using DecisionsFramework.Design.Report.Service.Comunication;
    using DecisionsFramework.ServiceLayer.Services.Groups;
    using DecisionsFramework.ServiceLayer.Workflow;

    public partial class CommonActionServiceClient
    {
        public void ProcessTextAction(AbstractUserContext ctx, string action, string entityId, string answer) { StandInServer.ResolveAccountId(ctx); StandInServer.SetActionAttribute(action, "CurrentAnswer", answer); }
        public FileData ProcessDownloadFileAction(AbstractUserContext ctx, string action, string entityId) { StandInServer.ResolveAccountId(ctx); return StandInServer.DownloadFile(action, entityId); }
        public void PickFolder(AbstractUserContext ctx, string action, string entityId, string folderId) { StandInServer.ResolveAccountId(ctx); StandInServer.SetEntityValue(entityId, action, StandInServer.EntityById(folderId).EntityName); }
        public void PickFolderByBehaviorType(AbstractUserContext ctx, string action, string entityId, string folderId) { PickFolder(ctx, action, entityId, folderId); }
        public void ProcessTitleAndDescriptionAction(AbstractUserContext ctx, string action, string entityId, TitleAndDescription answer) { StandInServer.ResolveAccountId(ctx); StandInServer.SetActionAttribute(action, "answerTitle", answer.Title); StandInServer.SetActionAttribute(action, "answerDescription", answer.Description); }
        public void ProcessTitleDescriptionAndFileAction(AbstractUserContext ctx, string action, string entityId, TitleDescriptionAndFile answer)
        {
            ProcessTitleAndDescriptionAction(ctx, action, entityId, new TitleAndDescription { Title = answer.Title, Description = answer.Description });
            StandInServer.SetEntityValue(entityId, action, string.Format("{0} ({1} bytes)", answer.File.FileName, answer.File.Contents.Length));
        }
        public void ProcessIntAction(AbstractUserContext ctx, string action, string entityId, int answer) { StandInServer.ResolveAccountId(ctx); StandInServer.SetActionAttribute(action, "CurrentAnswer", answer.ToString(global::System.Globalization.CultureInfo.InvariantCulture)); }
        public void ProcessBoolAction(AbstractUserContext ctx, string action, string entityId, bool answer) { StandInServer.ResolveAccountId(ctx); StandInServer.SetActionAttribute(action, "CurrentAnswer", answer.ToString()); }
        public void ProcessDecimalAction(AbstractUserContext ctx, string action, string entityId, decimal answer) { StandInServer.ResolveAccountId(ctx); StandInServer.SetActionAttribute(action, "CurrentAnswer", answer.ToString(global::System.Globalization.CultureInfo.InvariantCulture)); }
        public void ProcessNullableDecimalAction(AbstractUserContext ctx, string action, string entityId, decimal? answer) { throw StandInServer.NotJoined(); }
        public void ProcessDateTimeAction(AbstractUserContext ctx, string action, string entityId, DateTime answer) { StandInServer.ResolveAccountId(ctx); StandInServer.SetActionAttribute(action, "CurrentAnswer", answer.ToString("s")); }
        public void ProcessTimespanAction(AbstractUserContext ctx, string action, string entityId, TimeSpan answer) { StandInServer.ResolveAccountId(ctx); StandInServer.SetActionAttribute(action, "CurrentAnswer", answer.ToString("c")); }
        public string ProcessDisplayMethodReturnAction(AbstractUserContext ctx, string action, string entityId) { StandInServer.ResolveAccountId(ctx); return StandInServer.DisplayMethodReturn(action, entityId); }
        public void ProcessRejectAction(AbstractUserContext ctx, string action, string entityId, string notes) { StandInServer.ResolveAccountId(ctx); StandInServer.SetEntityValue(entityId, action, "Rejected: " + notes); }
        public void ProcessApproveAction(AbstractUserContext ctx, string action, string entityId, string notes) { StandInServer.ResolveAccountId(ctx); StandInServer.SetEntityValue(entityId, action, "Approved: " + notes); }
        public void ProcessMakeSelectionAction(AbstractUserContext ctx, string action, string entityId, string selectionId) { StandInServer.ResolveAccountId(ctx); StandInServer.SetActionAttribute(action, "CurrentSelection", selectionId); }
        public void ProcessMakeMultiSelectionAction(AbstractUserContext ctx, string action, string entityId, string[] selectionIds) { StandInServer.ResolveAccountId(ctx); StandInServer.SetActionAttribute(action, "CurrentSelection", string.Join(";", selectionIds)); }
        public void ProcessEditListAction(AbstractUserContext ctx, string action, string entityId, string[] items) { StandInServer.ResolveAccountId(ctx); StandInServer.SetActionAttribute(action, "CurrentList", string.Join(";", items)); }
        public void ProcessConfirmAction(AbstractUserContext ctx, string action, string entityId) { StandInServer.ResolveAccountId(ctx); StandInServer.SetActionAttribute(action, "lastEntity", entityId); }
        public void DeleteEntityAction(AbstractUserContext ctx, string action, string entityId) { StandInServer.ResolveAccountId(ctx); StandInServer.DeleteEntity(entityId); }
        public ResultData GetEntityBrowseData(AbstractUserContext ctx, string action, string entityId) { StandInServer.ResolveAccountId(ctx); return StandInServer.EntityData(entityId); }
        public void PickEntity(AbstractUserContext ctx, string action, string entityId, FolderEntityData data) { StandInServer.ResolveAccountId(ctx); StandInServer.SetEntityValue(entityId, action, data.PickEntityName); }
        public void ProcessMakeSelectionSearchAction(AbstractUserContext ctx, string action, string entityId, string value) { ProcessMakeSelectionAction(ctx, action, entityId, value); }
        public void PickGroups(AbstractUserContext ctx, string action, string entityId, Group[] groups) { StandInServer.ResolveAccountId(ctx); StandInServer.SetActionAttribute(action, "groups", string.Join(";", groups.Select(g => g.EntityName))); }
        /// <summary>
        /// Only To, Subject and HtmlBody are sent; any Attachments on the email are dropped in this
        /// stub.
        /// </summary>
        public void ProcessSendEmailAction(AbstractUserContext ctx, string action, string entityId, SimpleEmail email) { StandInServer.ResolveAccountId(ctx); StandInServer.SendMail(email.To, email.Subject, email.HtmlBody); }
        public void ProcessSimpleAction(AbstractUserContext ctx, string action, string entityId) { StandInServer.ResolveAccountId(ctx); StandInServer.SetActionAttribute(action, "lastEntity", entityId); }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Portal
{
    using DecisionsFramework.Design;

    public partial class PortalSettingsServiceClient
    {
        public PortalSettings GetPortalSettings(AbstractUserContext ctx) { StandInServer.ResolveAccountId(ctx); return StandInServer.GetPortalSettings(); }
        public DesignerSettings GetDesignerSettings(AbstractUserContext ctx) { StandInServer.ResolveAccountId(ctx); return StandInServer.GetDesignerSettings(); }
        public void SaveDesignerSettings(AbstractUserContext ctx, DesignerSettings settings) { StandInServer.ResolveAccountId(ctx); StandInServer.SaveDesignerSettings(settings); }
        public BasicSetupInfo GetBasicSetupInfo(AbstractUserContext ctx) { StandInServer.ResolveAccountId(ctx); return StandInServer.BasicSetupInfo(); }
        /// <summary>
        /// Answers the portal-wide theme from GetPortalSettings for every account, so no per-user
        /// or per-group theme is looked up in this stub.
        /// </summary>
        public string GetDefaultThemeFromUserOrGroup(AbstractUserContext ctx) { StandInServer.ResolveAccountId(ctx); return StandInServer.GetPortalSettings().Theme; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    public partial class ConfigurationStorageServiceClient
    {
        public string FindConfigurationIdByFullPath(AbstractUserContext ctx, string fullPath) { StandInServer.ResolveAccountId(ctx); return StandInServer.ElementIdByPath(fullPath); }
        public string GetFlowIdByAlias(AbstractUserContext ctx, string alias) { StandInServer.ResolveAccountId(ctx); return StandInServer.FlowIdByAlias(alias); }
        public ElementType[] GetElementAttributesByDesignerId(AbstractUserContext ctx, string designerId) { StandInServer.ResolveAccountId(ctx); return StandInServer.ElementTypesOf(designerId); }
        public ElementRegistration[] FindConfigurationsInFolderByName(AbstractUserContext ctx, string folderId, string name) { StandInServer.ResolveAccountId(ctx); return StandInServer.FindElements(folderId, name); }
        public ElementRegistration GetByID(AbstractUserContext ctx, string id) { return StandInServer.ElementRegistration(id, StandInServer.ResolveAccountId(ctx)); }
        public byte[] GetAnyConfigurationData(AbstractUserContext ctx, string id) { return StandInServer.ElementConfiguration(id, StandInServer.ResolveAccountId(ctx)); }
        public bool Exists(AbstractUserContext ctx, string id) { StandInServer.ResolveAccountId(ctx); return StandInServer.ElementExists(id); }
        /// <summary>
        /// templateId and behavior are dropped before StandInServer.CreateElement, unlike the
        /// platform client, which sends them to the server.
        /// </summary>
        public string CreateElement(AbstractUserContext ctx, string folderId, string name, string templateId, ElementType type, string behavior, string id) { StandInServer.ResolveAccountId(ctx); return StandInServer.CreateElement(folderId, name, type, id); }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Theme
{
    public partial class ThemeServiceClient
    {
        public byte[] GetDocumentData(string documentId) { return StandInServer.DocumentData(documentId); }
        public string GetSplashScreenSource(string themeName) { return StandInServer.SplashScreen(themeName); }
        public ThemeCss GetThemeCss(string themeName) { return StandInServer.ThemeCss(themeName); }
        public ThemeNameAndId[] GetThemeNameAndIds(AbstractUserContext ctx) { StandInServer.ResolveAccountId(ctx); return StandInServer.ThemeNames(); }
        public ThemeData GetThemeDataByName(AbstractUserContext ctx, string themeName) { StandInServer.ResolveAccountId(ctx); return StandInServer.ThemeData(themeName); }
        public string GetThemeTimestamp(string themeName) { return StandInServer.ThemeTimestamp(themeName); }
    }
}

namespace DecisionsFramework.Design.Flow.Service.Execution
{
    using DecisionsFramework.Design.Flow;
    using DecisionsFramework.Design.Flow.Mapping;
    using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;

    public partial class FlowExecutionServiceClient
    {
        public DataDescription[] GetFlowInputs(AbstractUserContext ctx, string flowId) { StandInServer.ResolveAccountId(ctx); return StandInServer.InputsOf(flowId, ElementType.Flow); }
        public FlowExecutionStateInstruction StartFlowWithIdAndPostData(string flowId, HttpPostData data) { return StandInServer.StartFlowWithPostData(flowId, data); }
        public FlowExecutionStateInstruction StartFlowWithPostData(string folder, string flowName, HttpPostData data) { return StandInServer.StartFlowWithPostData(StandInServer.FlowIdByPath(folder, flowName), data); }
    }

    public partial class RuleExecutionServiceClient
    {
        public DataDescription[] GetRuleInputs(AbstractUserContext ctx, string ruleId) { StandInServer.ResolveAccountId(ctx); return StandInServer.InputsOf(ruleId, ElementType.Rule); }
    }

    public partial class CustomFormBaseServiceClient
    {
        public FlowExecutionStateInstruction CompleteStep(AbstractUserContext ctx, string flowTrackingId, string stepTrackingId, string outcomePath, DataPair[] data) { return StandInServer.CompleteStep(ctx, flowTrackingId, stepTrackingId, outcomePath, data); }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Assignments
{
    using DecisionsFramework.ServiceLayer.Actions.Common;

    public partial class AssignmentServiceClient
    {
        public bool IsAccountEffectivelyAssignedTo(AbstractUserContext ctx, string accountId, string assignmentId) { StandInServer.ResolveAccountId(ctx); return StandInServer.IsAssigned(accountId, assignmentId); }
        public void AddSimpleAssignment(AbstractUserContext ctx, string pageId, TitleAndDescription assignment) { StandInServer.ResolveAccountId(ctx); StandInServer.AddToPage(pageId, new System.Xml.Linq.XElement("Assignment", new System.Xml.Linq.XAttribute("title", assignment.Title ?? ""), assignment.Description)); }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Support
{
    public partial class SupportServiceClient
    {
        public FSHealthCheckData GetFSHealth() { return StandInServer.GetFSHealth(); }
        public DBHealthCheckData GetDBHealth() { return StandInServer.GetDBHealth(); }
        public bool IsSimulatedOutageActive() { return StandInServer.IsSimulatedOutageActive; }
        public void SimulateOutageOnHealthCheckPage(int seconds) { StandInServer.SimulateOutage(seconds); }
        public void SendSupportData() { StandInServer.SendSupportData(); }
    }
}

namespace DecisionsFramework.Design.Report.Service
{
    using DecisionsFramework.Design.Report.Service.Comunication;

    public partial class ReportViewServiceClient
    {
        /// <summary>
        /// The filter is dropped, so the rows depend only on the report id and the output type in
        /// this stub.
        /// </summary>
        public ReportTextOutput[] GetReportTextOutput(AbstractUserContext ctx, string reportId, string filter, ReportTextOutputType type) { StandInServer.ResolveAccountId(ctx); return StandInServer.ReportRows(reportId, type); }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Groups
{
    public partial class GroupServiceClient
    {
        public Group[] GetAll(AbstractUserContext ctx) { StandInServer.ResolveAccountId(ctx); return StandInServer.AllGroups(); }
        public Group[] GetMyGroups(AbstractUserContext ctx) { return StandInServer.GroupsOf(StandInServer.ResolveAccountId(ctx)); }
        public Group[] GetGroupsForAccount(AbstractUserContext ctx, string accountId) { StandInServer.ResolveAccountId(ctx); return StandInServer.GroupsOf(accountId); }
    }
}

namespace DecisionsFramework.Utilities.FrameworkUnitTests
{
    public partial class FrameworkUnitTestServiceClient
    {
        public void AddToken(AbstractUserContext ctx, string testContextId, string token, string value) { StandInServer.ResolveAccountId(ctx); StandInServer.AddTestToken(testContextId, token, value); }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Document
{
    using DecisionsFramework.ServiceLayer.Actions.Common;

    public partial class DocumentServiceClient
    {
        public Document[] GetDocumentsByTypeAndPath(AbstractUserContext ctx, string path, string extension) { throw StandInServer.NotJoined(); }
        public void AddDocumentInFolderPath(AbstractUserContext ctx, string path, TitleDescriptionAndFile document, DocumentExistsBehavior behavior) { throw StandInServer.NotJoined(); }
        /// <summary>
        /// The file is added to the folder's page as a File element, with its contents as base64
        /// text. A document whose File is null throws NullReferenceException before anything is
        /// added.
        /// </summary>
        public void AddDocument(AbstractUserContext ctx, string folderId, TitleDescriptionAndFile document) { StandInServer.ResolveAccountId(ctx); StandInServer.AddToPage(folderId, new System.Xml.Linq.XElement("File", new System.Xml.Linq.XAttribute("name", document.File.FileName), new System.Xml.Linq.XAttribute("description", document.Description ?? ""), new System.Xml.Linq.XAttribute("data", Convert.ToBase64String(document.File.Contents)))); }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.CMS.Content
{
    using DecisionsFramework.ServiceLayer.Services.CMS.Editing;
    using DecisionsFramework.ServiceLayer.Services.CMS.Snippet;
    using DecisionsFramework.ServiceLayer.Services.CMS.Templates;

    public partial class ContentServiceClient
    {
        public PageTemplate[] GetAllTemplates(AbstractUserContext ctx) { StandInServer.ResolveAccountId(ctx); return StandInServer.Templates(); }
        public PageEditContext GetEditContext(AbstractUserContext ctx, string pageId) { StandInServer.ResolveAccountId(ctx); return StandInServer.EditContext(pageId); }
        public string GetPageIDFromSitePath(AbstractUserContext ctx, string sitePath) { StandInServer.ResolveAccountId(ctx); return StandInServer.PageIdBySitePath(sitePath); }
        /// <summary>
        /// keywords are dropped; the page is made from parent, name, description and template only
        /// in this stub.
        /// </summary>
        public string CreatePage(AbstractUserContext ctx, string parentId, string name, string description, string templateId, string[] keywords) { StandInServer.ResolveAccountId(ctx); return StandInServer.CreatePage(parentId, name, description, templateId); }
        public string GetSitePathFromPageID(AbstractUserContext ctx, string pageId) { StandInServer.ResolveAccountId(ctx); return StandInServer.SitePath(pageId); }
        public SnippetData GetSnippetByName(AbstractUserContext ctx, string name) { StandInServer.ResolveAccountId(ctx); return StandInServer.Snippet(name); }
        public SnippetData[] GetSnippet(AbstractUserContext ctx) { StandInServer.ResolveAccountId(ctx); return StandInServer.Snippets(); }
        public void UpdateSnippet(AbstractUserContext ctx, SnippetData snippet) { StandInServer.ResolveAccountId(ctx); StandInServer.UpdateSnippet(snippet); }
        public void PageEditCompleted(AbstractUserContext ctx, string pageId, PageEditCompletedData data) { StandInServer.ResolveAccountId(ctx); StandInServer.PageEditCompleted(pageId, data); }
        public string GetCssContent(AbstractUserContext ctx, string cssName) { StandInServer.ResolveAccountId(ctx); return StandInServer.SiteCss(cssName); }
        public string GetContentData(AbstractUserContext ctx, string pageId) { StandInServer.ResolveAccountId(ctx); return StandInServer.PageContent(pageId); }
        public FileData GetFileContent(AbstractUserContext ctx, string pageId, string name) { StandInServer.ResolveAccountId(ctx); return StandInServer.PageFile(pageId, name); }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Comment
{
    public partial class CommentServiceClient
    {
        public void AddComment(AbstractUserContext ctx, string entityId, Comment comment) { StandInServer.ResolveAccountId(ctx); StandInServer.AddToPage(entityId, new System.Xml.Linq.XElement("Comment", new System.Xml.Linq.XAttribute("name", comment.CommentName ?? ""), comment.CommentDescription)); }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.ClientEvents
{
    public partial class ClientEventsServiceClient
    {
        public void RegisterSession(AbstractUserContext ctx, string sessionId) { StandInServer.ResolveAccountId(ctx); StandInServer.RegisterEventSession(sessionId); }
        /// <summary>
        /// Subscribing and unsubscribing skip ResolveAccountId, so the context is neither checked
        /// nor sent anywhere in this stub, unlike the platform client.
        /// </summary>
        public void RegisterForEvents(AbstractUserContext ctx, string sessionId, string[] eventIds) { StandInServer.Subscribe(sessionId, eventIds, true); }
        public void UnRegisterForEvents(AbstractUserContext ctx, string sessionId, string[] eventIds) { StandInServer.Subscribe(sessionId, eventIds, false); }
        public void UnRegisterSession(AbstractUserContext ctx, string sessionId) { StandInServer.UnregisterEventSession(sessionId); }
    }

    public partial class WaitForEventServiceClient
    {
        /// <summary>
        /// additionalEvents and eventIds are dropped; the wait depends only on sessionId and
        /// waitTimeSecs in this stub.
        /// </summary>
        public DataPair[] WaitForEvents(AbstractUserContext ctx, string sessionId, string[] additionalEvents, string[] eventIds, int waitTimeSecs) { return StandInServer.WaitForEvents(sessionId, waitTimeSecs); }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.PortalLock
{
    public partial class PortalLockUtilsServiceClient
    {
        /// <summary>
        /// sessionId is dropped, so the lock state is looked up by the account alone in this stub.
        /// </summary>
        public bool IsPortalLocked(AbstractUserContext ctx, string sessionId) { return StandInServer.IsPortalLocked(StandInServer.ResolveAccountId(ctx)); }
    }
}

namespace DecisionsFramework.Design.DataStructure
{
    public partial class DataStructureServiceClient
    {
        public string[] GetAllFolderEntityTypes(AbstractUserContext ctx) { StandInServer.ResolveAccountId(ctx); return StandInServer.EntityTypes(); }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.ServiceInformation
{
    public class TypeNodeInfo { public string FullTypeName { get; set; } }
    public class TypeInfoData { public TypeNodeInfo NodeInfo { get; set; } }
    public class MethodParameterInfo { public string Name { get; set; } public TypeInfoData TypeInfo { get; set; } }
    public class ServiceMethodInfo { public MethodParameterInfo[] MethodParameters { get; set; } }

    public partial class ServiceInformationServiceClient
    {
        public ServiceMethodInfo GetMethodInfo(AbstractUserContext ctx, string methodName, string methodUniqueId) { StandInServer.ResolveAccountId(ctx); return StandInServer.GetMethodInfo(methodName, methodUniqueId); }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.APIService
{
    public partial class RestAPIExecutionServiceClient
    {
        public string ExecuteServiceMethod(AbstractUserContext ctx, string outputType, string methodName, string methodUniqueId, string inputRaw, DataPair[] queryData) { return StandInServer.ExecuteServiceMethod(ctx, outputType, methodName, methodUniqueId, inputRaw, queryData); }
    }

    public partial class FlowRuleExecutionAPIServiceClient
    {
        /// <summary>Runs the flow or rule with the id (of the element type, when one is given) and answers its outputs.</summary>
        public DataPair[] RunFlowOrRule(AbstractUserContext ctx, string componentRegistrationId, string elementType, DataPair[] inputs)
        {
            StandInServer.ResolveAccountId(ctx);
            return StandInServer.Run(componentRegistrationId, string.IsNullOrEmpty(elementType) ? (ConfigurationStorage.ElementType?)null
                : (ConfigurationStorage.ElementType)Enum.Parse(typeof(ConfigurationStorage.ElementType), elementType, true), inputs);
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Image
{
    public partial class ImageServiceClient
    {
        public byte[] GetStoredImageByIdWithSize(AbstractUserContext ctx, string imageId, int width, int height) { StandInServer.ResolveAccountId(ctx); return StandInServer.StoredImage(imageId, width, height); }
        public byte[] GetImageFromDocument(AbstractUserContext ctx, string documentId) { StandInServer.ResolveAccountId(ctx); return StandInServer.DocumentData(documentId); }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.FileReference
{
    public partial class FileReferenceServiceClient
    {
        public FileReference GetFile(AbstractUserContext ctx, string fileReferenceId) { StandInServer.ResolveAccountId(ctx); return StandInServer.GetFileReference(fileReferenceId); }
        public FileData GetData(AbstractUserContext ctx, FileReference file, int offset, int count) { StandInServer.ResolveAccountId(ctx); return StandInServer.GetFileData(file, offset, count); }
    }
}

namespace Decisions.OAuth
{
    public partial class OAuthTokenServiceClient
    {
        public void ProcessTokenResponse(string url) { DecisionsFramework.StandInServer.ProcessTokenResponse(url); }
    }

    /// <summary>The single sign-on handler the platform is set up with; here none is, so no request is an SSO logout.</summary>
    public static class SSOHandlerHolder
    {
        public static SSOHandler Handler = new SSOHandler();
    }

    public class SSOHandler
    {
        public virtual bool HandleLogoutRequest(System.Web.HttpRequest request) { return false; }
    }
}
