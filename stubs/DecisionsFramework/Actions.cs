// Stand-in for the DecisionsFramework platform library: the action types that the platform hands to
// the web application's action handlers, and the action service they report back to.
using System;
using System.Collections.Generic;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.ServiceLayer.Services.Groups;

namespace DecisionsFramework.ServiceLayer.Actions
{
    public enum ActionRefreshScope { Nothing, Frame, MainWindow, ModalBox, Popup }
    public enum EntityActionType { Add, Delete, Edit, Execute }

    /// <summary>Names the web-form handler class that runs an action.</summary>
    [Serializable]
    public class WebFormActionHandlerInfo
    {
        public string ClassName { get; set; }
    }

    [Serializable]
    public class BaseActionType
    {
        public string Name { get; set; }
        public string ActionUniqueName { get; set; }
        public string Category { get; set; }
        public ActionRefreshScope RefreshScope { get; set; }
        public WebFormActionHandlerInfo WebFormActionHandler { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Actions.Common
{
    using DecisionsFramework.ServiceLayer.Actions;

    public enum GetTextType { LargeText, NormalText, PasswordText, ShortText, VeryShortText }
    public enum MakeSelectionType { Dropdown, ListBox, RadioGroup }
    public enum MakeMultiSelectionType { CheckBoxList }

    [Serializable] public class ActionSelectionItem { public string Id { get; set; } public string DisplayText { get; set; } }
    [Serializable] public class TitleAndDescription { public string Title { get; set; } public string Description { get; set; } }
    [Serializable] public class FolderEntityData { public string PickEntityID { get; set; } public string PickEntityName { get; set; } public string PickEntityType { get; set; } }

    [Serializable]
    public abstract class TitledAction : BaseActionType
    {
        public string Title { get; set; }
        public string Label { get; set; }
    }

    [Serializable]
    public class ApproveRejectAction : TitledAction
    {
        public string ApproveButtonLabel { get; set; }
        public string RejectButtonLabel { get; set; }
        public bool AskForNotes { get; set; }
        public bool RequireApproveNotes { get; set; }
        public bool RequireRejectNotes { get; set; }
    }
    [Serializable] public class ConfirmAction : TitledAction { public string ConfirmButtonLabel { get; set; } public string NonConfirmButtonLabel { get; set; } }
    [Serializable] public class ConfirmGoToFolderAction : ConfirmAction { }
    [Serializable] public class DeleteEntityAction : BaseActionType { }
    [Serializable] public class DisplayMethodReturnAction : BaseActionType { }
    [Serializable] public class DownloadFileAction : BaseActionType { }
    [Serializable] public class SelectEntityAction : BaseActionType { }
    [Serializable] public class SelectFolderAction : BaseActionType { }
    [Serializable] public class DisplayStringAction : BaseActionType { public string Text { get; set; } }
    [Serializable] public class EditListAction : TitledAction { public string[] CurrentList { get; set; } }
    [Serializable] public class EntityBrowseAction : BaseActionType { }
    [Serializable] public class FolderBrowseSearchAction : BaseActionType { }
    [Serializable] public class FolderEntityBrowseSearchAction : BaseActionType { }
    [Serializable] public class GetBoolAction : TitledAction { public bool CurrentAnswer { get; set; } }
    [Serializable] public class GetDateTimeAction : TitledAction { public DateTime CurrentAnswer { get; set; } }
    [Serializable] public class GetDecimalAction : TitledAction { public decimal CurrentAnswer { get; set; } }
    [Serializable] public class GetIntAction : TitledAction { public int CurrentAnswer { get; set; } }
    [Serializable] public class GetTimeSpanAction : TitledAction { public TimeSpan CurrentAnswer { get; set; } }
    [Serializable] public class GetStringAction : TitledAction { public string CurrentAnswer { get; set; } public GetTextType TextType { get; set; } }
    [Serializable] public class GetTitleAndDescriptionAction : TitledAction { public TitleAndDescription CurrentAnswer { get; set; } }
    [Serializable] public class GetTitleDescriptionAndFileAction : TitledAction { public TitleAndDescription CurrentAnswer { get; set; } }

    [Serializable]
    public class AbstractMakeSelectionActionOfstring : TitledAction
    {
        public string ProcessButtonText { get; set; }
        public MakeSelectionType SelectionType { get; set; }
        public ActionSelectionItem[] Choices { get; set; }
        public string CurrentSelection { get; set; }
    }
    [Serializable] public class MakeStringSelectionAction : AbstractMakeSelectionActionOfstring { }
    [Serializable] public class MakeEnumSelectionAction : AbstractMakeSelectionActionOfstring { }
    [Serializable]
    public class MakeSelectionSearchAction : TitledAction
    {
        public string ProcessButtonText { get; set; }
        public ActionSelectionItem[] Choices { get; set; }
        public string CurrentSelection { get; set; }
    }
    [Serializable]
    public class MakeMultiSelectionAction : TitledAction
    {
        public MakeMultiSelectionType SelectionType { get; set; }
        public ActionSelectionItem[] Choices { get; set; }
        public string[] CurrentSelection { get; set; }
    }
    [Serializable] public class NavigateToFolderAction : BaseActionType { public string FolderId { get; set; } }
    [Serializable] public class OpenUrlAction : BaseActionType { public string Url { get; set; } }
    [Serializable] public class SelectGroupsAction : BaseActionType { public Group[] Groups { get; set; } }
    [Serializable] public class SendEmailAction : BaseActionType { public string Subject { get; set; } public string To { get; set; } public string Body { get; set; } public FileData Attachment { get; set; } }
    [Serializable] public class SimpleAction : BaseActionType { public string Message { get; set; } }
}

namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    [Serializable] public class PreviewReportAction : DecisionsFramework.ServiceLayer.Actions.BaseActionType { }
}

namespace DecisionsFramework.ServiceLayer.Workflow
{
    [Serializable]
    public class SimpleEmail
    {
        public string Subject { get; set; }
        public string To { get; set; }
        public string HtmlBody { get; set; }
        public FileData[] Attachments { get; set; }
    }
}

namespace DecisionsFramework.Data.DataTypes
{
    [Serializable]
    public class FileData
    {
        public FileData() { }
        public FileData(string fileName, byte[] contents) { FileName = fileName; Contents = contents; }
        public string FileName { get; set; }
        public byte[] Contents { get; set; }
    }

    [Serializable] public class TitleDescriptionAndFile { public string Title { get; set; } public string Description { get; set; } public FileData File { get; set; } }
    [Serializable] public class FileDataWithReferencePath : FileData { public string FilePath { get; set; } }
    [Serializable] public class FileInfoData { public string FileName { get; set; } public long Size { get; set; } public DateTime ModifiedDate { get; set; } }
}

namespace DecisionsFramework.Data.ORMapper
{
    [Serializable]
    public class EntityHeaderData
    {
        public string Id { get; set; }
        public string EntityName { get; set; }
        public string FolderID { get; set; }
        public string TypeName { get; set; }
        public string ShortTypeName { get; set; }
        public string CreatedBy { get; set; }
        public bool Hidden { get; set; }
    }
}
