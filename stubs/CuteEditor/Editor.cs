// Stand-in for the CuteEditor rich-text editor control (a commercial library no registry serves).
// It renders a plain <textarea> whose posted text round-trips through Text; it has no toolbar, so
// ToolControls answers null for every tool, and the file-storage base class only holds the context.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CuteEditor
{
    public enum AutoConfigure { Default, Simple, Minimal, Toolbar, Full }

    public class ToolControl
    {
        public Control Control { get; set; }
    }

    public class RichListItem
    {
        public RichListItem(string text, string value) { Text = text; Value = value; }
        public string Text { get; set; }
        public string Value { get; set; }
    }

    public class RichListItemCollection : List<RichListItem>
    {
        public void Add(string text, string value) { Add(new RichListItem(text, value)); }
    }

    public class RichDropDownList : WebControl
    {
        private readonly RichListItemCollection items = new RichListItemCollection();
        public RichListItemCollection Items { get { return items; } }
    }

    [ValidationProperty("Text")]
    public class Editor : WebControl, IPostBackDataHandler
    {
        private readonly Dictionary<string, object> settings = new Dictionary<string, object>();
        private readonly Dictionary<string, ToolControl> toolControls = new Dictionary<string, ToolControl>();

        public Editor() : base(HtmlTextWriterTag.Textarea) { }

        public string Text
        {
            get { return (string)ViewState["Text"] ?? ""; }
            set { ViewState["Text"] = value; }
        }

        public AutoConfigure AutoConfigure { get; set; }
        public string DisableItemList { get; set; }
        /// <summary>
        /// In this stub the strip flags are only stored, and posted Text is kept as sent.
        /// CuteEditor, by contrast, removes script, iframe and similar code from the content when
        /// they are set.
        /// </summary>
        public bool EnableStripScriptTags { get; set; }
        public bool EnableStripIframeTags { get; set; }
        public bool EnableStripLinkTagsCodeInjection { get; set; }
        public bool EnableStripStyleTagsCodeInjection { get; set; }
        public string SecurityPolicyFile { get; set; }
        public bool AllowUpload { get; private set; }
        public string GalleryPath { get; private set; }

        public IDictionary<string, object> Setting { get { return settings; } }

        public ToolControlIndexer ToolControls { get { return new ToolControlIndexer(toolControls); } }

        public void SetSecurityAllowUpload(bool allow) { AllowUpload = allow; }
        public void SetSecurityGalleryPath(string path) { GalleryPath = path; }

        public WebControl CreateCommandButton(string command, string image, string toolTip)
        {
            var button = new HyperLink { ToolTip = toolTip, ImageUrl = image };
            button.Attributes["data-command"] = command;
            return button;
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.WriteEncodedText(Text);
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null || posted == Text) return false;
            Text = posted;
            return true;
        }

        public void RaisePostDataChangedEvent() { }
    }

    public class ToolControlIndexer
    {
        private readonly Dictionary<string, ToolControl> controls;
        internal ToolControlIndexer(Dictionary<string, ToolControl> controls) { this.controls = controls; }
        public ToolControl this[string name]
        {
            get { ToolControl c; return controls.TryGetValue(name, out c) ? c : null; }
        }
    }
}

namespace CuteEditor.Impl
{
    public class DirectoryItem
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public int ChildCount { get; set; }
    }

    public class FileItem
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public string Url { get; set; }
        public DateTime LastWriteTime { get; set; }
        public DateTime CreationTime { get; set; }
        public long Length { get; set; }
    }

    /// <summary>The editor's gallery storage; the editor picks the subclass named in its settings.</summary>
    public abstract class FileStorage
    {
        protected FileStorage(HttpContext context) { Context = context; }
        public HttpContext Context { get; private set; }

        public abstract string CopyDirectory(string dirpath, string targetdir);
        public abstract string CopyFile(string filepath, string targetdir);
        public abstract string CreateDirectory(string dirpath, string dirname);
        public abstract string CreateFile(string dirpath, string filename, byte[] filedata);
        public abstract void DeleteDirectory(string dirpath);
        public abstract void DeleteFile(string filepath);
        public abstract DirectoryItem[] GetDirectoryItems(string dirpath, bool getcount);
        public abstract double GetDirectorySize(string dirpath);
        public abstract string GetDirectoryText(string dirpath);
        public abstract byte[] GetFileData(string filepath);
        public abstract FileItem[] GetFileItems(string dirpath, string searchpattern);
        public abstract string GetFileName(string filepath);
        public abstract string GetFileUrl(string filepath);
        public abstract string GetParentDirectory(string dirpath);
        public abstract string MoveDirectory(string dirpath, string targetdir);
        public abstract string MoveFile(string filepath, string targetdir);
        public abstract string RenameDirectory(string dirpath, string name);
        public abstract string RenameFile(string filepath, string name);
        public abstract string TranslateTargetDirectory(string dirpath, string relpath);
        public abstract string VirtualRoot { get; set; }
    }
}
