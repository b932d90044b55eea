/*
 * Runs a popup page that edits either a named CMS snippet or one content area of a page, using a
 * CuteEditor rich editor or a plain text box. On first load, PageLoad reads the query string
 * (entityname, pageId, contentData) and fetches the snippet list, one snippet or the page edit
 * context from the content service into session. SetupPlaceHolder then builds a framed table
 * holding a single input control with the ID editContentArea1. On a later postback, AddContent
 * finds that control by ID, reads its text and either sends the page's content areas back through
 * PageEditCompleted or saves the snippet. State passes from load to save only through the
 * session-backed static properties, so both requests must share one session.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DecisionsFramework.ServiceLayer.Services.CMS.Content;
using DecisionsFramework.ServiceLayer.Services.CMS.Editing;
using DecisionsFramework.ServiceLayer.Services.CMS.Snippet;
using DecisionsFramework.ServiceLayer.Services.CMS.Templates;
using DecisionsFramework.ServiceLayer.Utilities;
using RenriZa;
using RenriZa.CMS;
using RenriZa.CMSRouting;
using RenriZa.Code;
using CuteEditor;

using DecisionsFramework;
using DecisionsFramework.ServiceLayer;

namespace RenriZa.Frontend
{
    using Editor = CuteEditor.Editor;
    public partial class EditContent : Page
    {
        /// <summary>
        /// Snippet currently being edited. Although the property is static, it reads and writes the
        /// current request's Session, so each user session keeps its own value; the getter returns
        /// null when nothing has been stored yet.
        /// </summary>
        protected static SnippetData _snippetData
        {
            get { return (SnippetData)HttpContext.Current.Session["EditContent._snippetData"]; }
            set { HttpContext.Current.Session["EditContent._snippetData"] = value; }
        }

        /// <summary>
        /// Edit context for the page whose content area is being edited, set by PageLoad when
        /// pageId is present. SetupPage and ProcessPostBack both read its ContentArea1 to
        /// ContentArea20 from this session value.
        /// </summary>
        protected static PageEditContext _editContext
        {
            get { return (PageEditContext)HttpContext.Current.Session["EditContent._editContext"]; }
            set { HttpContext.Current.Session["EditContent._editContext"] = value; }
        }

        /// <summary>
        /// Full snippet list, loaded in both non-entityname branches of PageLoad. SetupEditorLayout
        /// uses it to fill the editor's Codes dropdown, and PageLoad uses it to bind the snippet
        /// repeater.
        /// </summary>
        private static SnippetData[] _snippetDatas
        {
            get { return (SnippetData[])HttpContext.Current.Session["EditContent._snippetDatas"]; }
            set { HttpContext.Current.Session["EditContent._snippetDatas"] = value; }
        }

        /// <summary>
        /// True when the body holds a rich Editor, false when it holds a plain TextBox;
        /// SetupPlaceHolder sets it for each content kind.
        /// </summary>
        protected bool IsEditor = false;

        /// <summary>
        /// Builds an absolute base path from the request URL. The port is left out only when it is
        /// 80, so port 8080 yields ":8080" between host and application path, and a trailing slash
        /// is always appended.
        /// </summary>
        public string GetApplicationPath()
        {
            return string.Format("{0}://{1}{2}{3}/",Request.Url.Scheme,Request.Url.Host,Request.Url.Port==80?string.Empty : ":" + Request.Url.Port,Request.ApplicationPath);
        }

        /// <summary>
        /// Builds the edit control only on the first GET. Postbacks reach AddContent or
        /// OnClick_btn_Refresh without rebuilding here, so those handlers rely on editContentArea1
        /// still being inside contentscrollpane.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // The flag is true only when a rich editor was placed for a formatted page content
                // area; only then is the client function sizeset called once the page loads.
                bool resizeFlag = PageLoad();
                if (resizeFlag)
                {
                    Page.ClientScript.RegisterStartupScript(this.GetType(), "sizeset", "sizeset();", true);
                }
            }
        }

        /// <summary>
        /// entityname would be provided under following conditions
        /// 1. page is loaded for Snippet editing using toolbar -> snippet command.
        /// </summary>
        private bool PageLoad()
        {
            // Snippet mode: the named snippet is loaded into session and shown in the editor, and
            // the snippet list panel stays hidden. _snippetDatas is not reloaded on this path, so
            // the Codes dropdown uses whatever list the session already holds.
            if (!String.IsNullOrEmpty(Request.QueryString["entityname"]))
            {
                placeHolderNoName.Visible = false;
                _snippetData = CMSHelper.Instance.ContentService.GetSnippetByName(UserContextHolder.GetCurrentUserContext(), Request.QueryString["entityname"]);
                return SetupPlaceHolder(Content.Snippet, null);
            }
            else
            {
                // Loaded before either branch, so the Codes dropdown in SetupEditorLayout and the
                // repeater below both see the current snippet list.
                _snippetDatas = CMSHelper.Instance.ContentService.GetSnippet(UserContextHolder.GetCurrentUserContext());
                //when page is loaded in preview mode to edit content area of site
                if (!string.IsNullOrEmpty(Request.QueryString["pageId"]))
                {
                    placeHolderNoName.Visible = false;
                    var contentService = new ContentServiceClient();
                    // Stored in session before SetupPage, which picks one of its content areas,
                    // and kept for ProcessPostBack on save.
                    _editContext = contentService.GetEditContext(UserContextHolder.GetCurrentUserContext(), Request.QueryString["pageId"]);
                    return SetupPage(Content.PagePreview);
                }
                else
                {
                    // List mode: shows every snippet with its count and an editor for
                    // _snippetData. That is null on a fresh session (empty editor) or holds the
                    // snippet chosen earlier in the same session.
                    repeaterSnippetList.DataSource = _snippetDatas;
                    repeaterSnippetList.DataBind();
                    snippetCount.Text = _snippetDatas.Length.ToString();
                    placeHolderNoName.Visible = true;
                    return SetupPlaceHolder(Content.Snippet, null);
                }
            }
        }

        /// <summary>
        /// Applies settings common to every rich editor this page creates; SetupPlaceHolder calls
        /// it before setting the text and layout.
        /// </summary>
        private void SetupEditorProperty(Editor editor)
        {
            editor.Width = Unit.Percentage(100);
            // With the four strip options off, script, iframe, link and style content typed into
            // the editor stays in its Text and is saved as entered.
            editor.EnableStripScriptTags = false;
            editor.EnableStripIframeTags = false;
            editor.EnableStripLinkTagsCodeInjection = false;
            editor.EnableStripStyleTagsCodeInjection = false;
            
            editor.SetSecurityAllowUpload(false);

            // Reads Session["editContext"], a different key from the one the _editContext property
            // uses, so setting _editContext alone does not enable this branch. It never applies in
            // snippet mode (entityname present).
            if (String.IsNullOrEmpty(Request.QueryString["entityname"]) && Session["editContext"] != null)
            {
                editor.Setting["CuteEditorFileStorageType"] = typeof(ImagesProvider).AssemblyQualifiedName;
                // Normalises the site root to exactly one leading slash, so both "sites/a" and
                // "//sites/a" become "/sites/a".
                editor.SetSecurityGalleryPath("/" +((PageEditContext)Session["editContext"]).SiteRootFolderPath.TrimStart('/'));
            }
        }

        /// <summary>
        /// Rebuilds contentscrollpane as a 3x3 table whose border cells carry CSS classes (tlc, tb,
        /// trc / lb, body, rb / blc, bb, brc) and whose centre cell holds the input control. It
        /// returns whether the page should be resized.
        /// </summary>
        private bool SetupPlaceHolder(Content content, PageTextContent textContent)
        {
            bool resizeFlag = false;
            // Clearing first lets the refresh and save handlers call this again without stacking a
            // second table or a second control with the same ID.
            contentscrollpane.Controls.Clear();
            if (content == Content.PagePreview)
            {
                // The cancel button's client action depends on the mode: page editing calls
                // onCancelCloseClient, while snippet editing closes the window and stops the
                // postback.
                btnClancel.OnClientClick = "javascript:onCancelCloseClient()";
            }
            else if (content == Content.Snippet)
            {
                btnClancel.OnClientClick = "window.close(); return false;";
            }

            Panel panel1 = new Panel();
            panel1.ID = "area1";
            contentscrollpane.Controls.Add(panel1);
            panel1.CssClass = "row row-last";

            Panel panelLabel1 = new Panel();
            panelLabel1.ID = "areaLabel1";
            panel1.Controls.Add(panelLabel1);

            HtmlGenericControl label1 = new HtmlGenericControl("h3");
            label1.ID = "label1";
            panelLabel1.Controls.Add(label1);
            label1.Attributes.Add("class", "label");

            Table table1 = new Table();
            table1.ID = "table1";
            panel1.Controls.Add(table1);
            table1.Width = Unit.Percentage(100);
            table1.BorderWidth = Unit.Pixel(0);
            table1.CellSpacing = 0;
            table1.CellPadding = 0;
            table1.CssClass = "fieldwrap";

            TableRow tr1 = new TableRow();
            tr1.ID = "tr1";
            table1.Controls.Add(tr1);

            TableCell tlc = new TableCell();
            tlc.ID = "tlc";
            tlc.CssClass = "tlc";
            tr1.Cells.Add(tlc);

            TableCell tb = new TableCell();
            tb.ID = "tb";
            tb.CssClass = "tb";
            tr1.Cells.Add(tb);

            TableCell trc = new TableCell();
            trc.ID = "trc";
            trc.CssClass = "trc";
            tr1.Cells.Add(trc);

            TableRow tr2 = new TableRow();
            tr2.ID = "tr2";
            table1.Controls.Add(tr2);

            TableCell lb = new TableCell();
            lb.ID = "lb";
            lb.CssClass = "lb";
            tr2.Cells.Add(lb);

            TableCell body = new TableCell();
            body.ID = "body";
            tr2.Cells.Add(body);
            body.CssClass = "body";

            Editor editor1;
            TextBox textBox;

            // Every branch that creates a control gives it the ID editContentArea1, which is the
            // name AddContent and ProcessPostBack look up with FindControl.
            switch (content)
            {
                case Content.Snippet:
                    IsEditor = true;
                    editor1 = new Editor();
                    editor1.ID = "editContentArea1";
                    body.Controls.Add(editor1);
                    SetupEditorProperty(editor1);

                    // A null snippet shows an empty editor, for example in list mode before any
                    // snippet has been picked.
                    editor1.Text = _snippetData == null ? "" : _snippetData.Data;
                    // SetupEditorLayout sets its own DisableItemList, so the longer snippet list
                    // on the next line must come after it; swapping the two would show Codes,
                    // image and media tools in the snippet editor.
                    SetupEditorLayout(editor1);
                    editor1.DisableItemList = "save, help, preview, new, DocumentPropertyPage, LinkTree, Images, Codes, InsertTemplate, InsertImage, InsertFlash, InsertMedia, InsertDocument, ImageGalleryByBrowsing";
                    resizeFlag = false; //no need to resize page
                    break;
                case Content.PagePreview:
                    // A null content area leaves the body cell empty and the flag false, so no
                    // editContentArea1 exists for a later save.
                    if (textContent == null) break;                    
                    // The area's template type picks the control. Formatted gets the rich editor
                    // and triggers a resize; Plain gets a borderless TextBox. Any other type
                    // leaves the body empty.
                    if (textContent.ContentArea.Type == PageTemplateType.Formatted)
                    {
                        IsEditor = true;
                        editor1 = new Editor();
                        editor1.ID = "editContentArea1";
                        body.Controls.Add(editor1);
                        SetupEditorProperty(editor1);
                        editor1.Text = textContent.Value;
                        SetupEditorLayout(editor1);
                        resizeFlag = true; //resize the page as we added editor on page
                    }
                    else if (textContent.ContentArea.Type == PageTemplateType.Plain)
                    {
                        IsEditor = false;
                        textBox = new TextBox();
                        textBox.ID = "editContentArea1";
                        body.Controls.Add(textBox);
                        textBox.Attributes["class"] = "field";
                        textBox.Attributes["style"] = "border :0;";
                        textBox.Text = textContent.Value;
                        resizeFlag = false;
                    }
                    break;
                default:
                    break;
            }
            
            // Added after the switch so the right border cell follows the body cell in the row's
            // column order.
            TableCell rb = new TableCell();
            rb.ID = "rb";
            rb.CssClass = "rb";
            tr2.Cells.Add(rb);

            TableRow tr3 = new TableRow();
            tr3.ID = "tr3";
            table1.Controls.Add(tr3);

            TableCell blc = new TableCell();
            blc.ID = "blc";
            blc.CssClass = "blc";
            tr3.Cells.Add(blc);

            TableCell bb = new TableCell();
            bb.ID = "bb";
            bb.CssClass = "bb";
            tr3.Cells.Add(bb);

            TableCell brc = new TableCell();
            brc.ID = "brc";
            brc.CssClass = "brc";
            tr3.Cells.Add(brc);

            return resizeFlag;
        }

        /// <summary>
        /// Maps the contentData query value to the matching area of _editContext, for example
        /// "contentdata7" uses ContentArea7. A missing or unknown value returns false without
        /// calling SetupPlaceHolder, so contentscrollpane is neither cleared nor filled.
        /// </summary>
        private bool SetupPage(Content content)
        {
            bool resizeFlag = false;

            switch (Request.QueryString["contentData"])
            {
                case("contentdata1"):
                    resizeFlag = SetupPlaceHolder(content, _editContext.ContentArea1);
                    break;
                case ("contentdata2"):
                    resizeFlag = SetupPlaceHolder(content, _editContext.ContentArea2);
                    break;
                case ("contentdata3"):
                    resizeFlag = SetupPlaceHolder(content, _editContext.ContentArea3);
                    break;
                case ("contentdata4"):
                    resizeFlag = SetupPlaceHolder(content, _editContext.ContentArea4);
                    break;
                case ("contentdata5"):
                    resizeFlag = SetupPlaceHolder(content, _editContext.ContentArea5);
                    break;
                case ("contentdata6"):
                    resizeFlag = SetupPlaceHolder(content, _editContext.ContentArea6);
                    break;
                case ("contentdata7"):
                    resizeFlag = SetupPlaceHolder(content, _editContext.ContentArea7);
                    break;
                case ("contentdata8"):
                    resizeFlag = SetupPlaceHolder(content, _editContext.ContentArea8);
                    break;
                case ("contentdata9"):
                    resizeFlag = SetupPlaceHolder(content, _editContext.ContentArea9);
                    break;
                case ("contentdata10"):
                    resizeFlag = SetupPlaceHolder(content, _editContext.ContentArea10);
                    break;
                case ("contentdata11"):
                    resizeFlag = SetupPlaceHolder(content, _editContext.ContentArea11);
                    break;
                case ("contentdata12"):
                    resizeFlag = SetupPlaceHolder(content, _editContext.ContentArea12);
                    break;
                case ("contentdata13"):
                    resizeFlag = SetupPlaceHolder(content, _editContext.ContentArea13);
                    break;
                case ("contentdata14"):
                    resizeFlag = SetupPlaceHolder(content, _editContext.ContentArea14);
                    break;
                case ("contentdata15"):
                    resizeFlag = SetupPlaceHolder(content, _editContext.ContentArea15);
                    break;
                case ("contentdata16"):
                    resizeFlag = SetupPlaceHolder(content, _editContext.ContentArea16);
                    break;
                case ("contentdata17"):
                    resizeFlag = SetupPlaceHolder(content, _editContext.ContentArea17);
                    break;
                case ("contentdata18"):
                    resizeFlag = SetupPlaceHolder(content, _editContext.ContentArea18);
                    break;
                case ("contentdata19"):
                    resizeFlag = SetupPlaceHolder(content, _editContext.ContentArea19);
                    break;
                case ("contentdata20"):
                    resizeFlag = SetupPlaceHolder(content, _editContext.ContentArea20);
                    break;
                default:
                    break;
            }
            return resizeFlag;
        }

        /// <summary>
        /// Saves a page content area. It copies all twenty areas from the session edit context, so
        /// areas not being edited are sent back with their loaded values, then replaces the one
        /// named by contentData with the control's text.
        /// </summary>
        private void ProcessPostBack()
        {
            Log log = new Log("Page PostBack");

            AbstractUserContext userContext = UserContextHolder.GetCurrentUserContext();

            // AddContent calls this only when pageId is present, so this branch is reached only if
            // another caller omits it; it logs, writes a plain message and closes the response.
            if (String.IsNullOrEmpty(Request.QueryString["pageId"]))
            {
                log.LogError(null, "currentPageId hidden control Value is null or empty");
                Response.Write("invalid data. currentPageId is missing.");
                Response.Close();
            }
            else
            {
                log.LogDebug(null, "setting up ServiceClientFactory");
                ContentServiceClient client = new ContentServiceClient();

                PageEditCompletedData data = new PageEditCompletedData();
                // Areas missing from the edit context are sent as null rather than skipped.
                data.ContentArea1 = _editContext.ContentArea1 == null ? null : _editContext.ContentArea1.Value;
                data.ContentArea2 = _editContext.ContentArea2 == null ? null : _editContext.ContentArea2.Value;
                data.ContentArea3 = _editContext.ContentArea3 == null ? null : _editContext.ContentArea3.Value;
                data.ContentArea4 = _editContext.ContentArea4 == null ? null : _editContext.ContentArea4.Value;
                data.ContentArea5 = _editContext.ContentArea5 == null ? null : _editContext.ContentArea5.Value;
                data.ContentArea6 = _editContext.ContentArea6 == null ? null : _editContext.ContentArea6.Value;
                data.ContentArea7 = _editContext.ContentArea7 == null ? null : _editContext.ContentArea7.Value;
                data.ContentArea8 = _editContext.ContentArea8 == null ? null : _editContext.ContentArea8.Value;
                data.ContentArea9 = _editContext.ContentArea9 == null ? null : _editContext.ContentArea9.Value;
                data.ContentArea10 = _editContext.ContentArea10 == null ? null : _editContext.ContentArea10.Value;
                data.ContentArea11 = _editContext.ContentArea11 == null ? null : _editContext.ContentArea11.Value;
                data.ContentArea12 = _editContext.ContentArea12 == null ? null : _editContext.ContentArea12.Value;
                data.ContentArea13 = _editContext.ContentArea13 == null ? null : _editContext.ContentArea13.Value;
                data.ContentArea14 = _editContext.ContentArea14 == null ? null : _editContext.ContentArea14.Value;
                data.ContentArea15 = _editContext.ContentArea15 == null ? null : _editContext.ContentArea15.Value;
                data.ContentArea16 = _editContext.ContentArea16 == null ? null : _editContext.ContentArea16.Value;
                data.ContentArea17 = _editContext.ContentArea17 == null ? null : _editContext.ContentArea17.Value;
                data.ContentArea18 = _editContext.ContentArea18 == null ? null : _editContext.ContentArea18.Value;
                data.ContentArea19 = _editContext.ContentArea19 == null ? null : _editContext.ContentArea19.Value;
                data.ContentArea20 = _editContext.ContentArea20 == null ? null : _editContext.ContentArea20.Value;

                // Looks up the control built on first load; it must still be a child of
                // contentscrollpane on this postback.
                Control con = contentscrollpane.FindControl("editContentArea1");

                switch (Request.QueryString["contentData"])
                {
                    case ("contentdata1"):
                        // The cast mirrors SetupPlaceHolder: a Formatted area was given an Editor
                        // and any other type a TextBox, so the template type decides which
                        // control's Text is read.
                        data.ContentArea1 = _editContext.ContentArea1.ContentArea.Type == PageTemplateType.Formatted ? ((Editor)con).Text : ((TextBox)con).Text;
                        break;
                    case ("contentdata2"):
                        data.ContentArea2 = _editContext.ContentArea2.ContentArea.Type == PageTemplateType.Formatted ? ((Editor)con).Text : ((TextBox)con).Text;
                        break;
                    case ("contentdata3"):
                        data.ContentArea3 = _editContext.ContentArea3.ContentArea.Type == PageTemplateType.Formatted ? ((Editor)con).Text : ((TextBox)con).Text;
                        break;
                    case ("contentdata4"):
                        data.ContentArea4 = _editContext.ContentArea4.ContentArea.Type == PageTemplateType.Formatted ? ((Editor)con).Text : ((TextBox)con).Text;
                        break;
                    case ("contentdata5"):
                        data.ContentArea5 = _editContext.ContentArea5.ContentArea.Type == PageTemplateType.Formatted ? ((Editor)con).Text : ((TextBox)con).Text;
                        break;
                    case ("contentdata6"):
                        data.ContentArea6 = _editContext.ContentArea6.ContentArea.Type == PageTemplateType.Formatted ? ((Editor)con).Text : ((TextBox)con).Text;
                        break;
                    case ("contentdata7"):
                        data.ContentArea7 = _editContext.ContentArea7.ContentArea.Type == PageTemplateType.Formatted ? ((Editor)con).Text : ((TextBox)con).Text;
                        break;
                    case ("contentdata8"):
                        data.ContentArea8 = _editContext.ContentArea8.ContentArea.Type == PageTemplateType.Formatted ? ((Editor)con).Text : ((TextBox)con).Text;
                        break;
                    case ("contentdata9"):
                        data.ContentArea9 = _editContext.ContentArea9.ContentArea.Type == PageTemplateType.Formatted ? ((Editor)con).Text : ((TextBox)con).Text;
                        break;
                    case ("contentdata10"):
                        data.ContentArea10 = _editContext.ContentArea10.ContentArea.Type == PageTemplateType.Formatted ? ((Editor)con).Text : ((TextBox)con).Text;
                        break;
                    case ("contentdata11"):
                        data.ContentArea11 = _editContext.ContentArea11.ContentArea.Type == PageTemplateType.Formatted ? ((Editor)con).Text : ((TextBox)con).Text;
                        break;
                    case ("contentdata12"):
                        data.ContentArea12 = _editContext.ContentArea12.ContentArea.Type == PageTemplateType.Formatted ? ((Editor)con).Text : ((TextBox)con).Text;
                        break;
                    case ("contentdata13"):
                        data.ContentArea13 = _editContext.ContentArea13.ContentArea.Type == PageTemplateType.Formatted ? ((Editor)con).Text : ((TextBox)con).Text;
                        break;
                    case ("contentdata14"):
                        data.ContentArea14 = _editContext.ContentArea14.ContentArea.Type == PageTemplateType.Formatted ? ((Editor)con).Text : ((TextBox)con).Text;
                        break;
                    case ("contentdata15"):
                        data.ContentArea15 = _editContext.ContentArea15.ContentArea.Type == PageTemplateType.Formatted ? ((Editor)con).Text : ((TextBox)con).Text;
                        break;
                    case ("contentdata16"):
                        data.ContentArea16 = _editContext.ContentArea16.ContentArea.Type == PageTemplateType.Formatted ? ((Editor)con).Text : ((TextBox)con).Text;
                        break;
                    case ("contentdata17"):
                        data.ContentArea17 = _editContext.ContentArea17.ContentArea.Type == PageTemplateType.Formatted ? ((Editor)con).Text : ((TextBox)con).Text;
                        break;
                    case ("contentdata18"):
                        data.ContentArea18 = _editContext.ContentArea18.ContentArea.Type == PageTemplateType.Formatted ? ((Editor)con).Text : ((TextBox)con).Text;
                        break;
                    case ("contentdata19"):
                        data.ContentArea19 = _editContext.ContentArea19.ContentArea.Type == PageTemplateType.Formatted ? ((Editor)con).Text : ((TextBox)con).Text;
                        break;
                    case ("contentdata20"):
                        data.ContentArea20 = _editContext.ContentArea20.ContentArea.Type == PageTemplateType.Formatted ? ((Editor)con).Text : ((TextBox)con).Text;
                        break;
                    // An unknown contentData leaves every area as loaded, so the upload below
                    // sends the page content unchanged.
                    default:
                        break;
                }
                log.LogDebug(null, "uploading page data");
                // Sends the merged area values for the page named by the pageId query value.
                client.PageEditCompleted(userContext, Request.QueryString["pageId"], data);
            }
        }

        /// <summary>
        /// Configures the editor's toolbar and adds custom buttons. It throws for a null editor and
        /// is called after the editor's text is set.
        /// </summary>
        private void SetupEditorLayout(Editor editor)
        {
            if (editor == null) throw new ArgumentException("editor is null in SetupEditorLayout(CuteEditor.Editor editor)");

            editor.SecurityPolicyFile = "Admin.config";
            editor.AutoConfigure = AutoConfigure.Toolbar;
            // Snippet mode overrides this list right after the call; page editing keeps it, so
            // Codes and InsertImage remain available there.
            editor.DisableItemList = "save, help, preview, new, DocumentPropertyPage, LinkTree, Images, InsertTemplate";

            // Without a session snippet list, the Codes dropdown keeps its default items.
            if (_snippetDatas != null)
            {
                ToolControl codeDropdown = editor.ToolControls["Codes"];
                if (codeDropdown != null)
                {
                    RichDropDownList dropdown = (RichDropDownList)codeDropdown.Control;
                    // Keeps only the dropdown's first existing item, then adds one item per
                    // snippet, so repeated calls do not duplicate entries.
                    RichListItem first = dropdown.Items[0];
                    dropdown.Items.Clear();
                    dropdown.Items.Add(first);

                    foreach (SnippetData data in _snippetDatas)
                    {
                        // Each item inserts a template expression naming the snippet; a snippet
                        // called Footer inserts ${snippet.Value('Footer')}.
                        dropdown.Items.Add(data.EntityName, "${snippet.Value('" + data.EntityName + "')}");
                    }
                }
            }

            // Custom buttons are added only when the toolbar configuration contains a tool with
            // this ID; otherwise none of them appear.
            ToolControl customCommand = editor.ToolControls["insertcustombutonhere"];
            if (customCommand != null)
            {
                HtmlTable htmlTable = new HtmlTable();
                htmlTable.ID = "insertcustombutonhere";
                customCommand.Control.Controls.Add(htmlTable);
                //-- Define Look and Feel of the Table
                htmlTable.Attributes.Add("class", "CuteEditorGroupMenu");
                htmlTable.CellPadding = 0;
                htmlTable.CellSpacing = 0;
                htmlTable.Border = 0;

                HtmlTableRow row1 = new HtmlTableRow();
                htmlTable.Controls.Add(row1);
                HtmlTableCell cell1 = new HtmlTableCell();
                row1.Controls.Add(cell1);

                cell1.Attributes.Add("class", "CuteEditorGroupMenuCell");
                HtmlGenericControl nobr = new HtmlGenericControl("nobr");
                cell1.Controls.Add(nobr);

                WebControl snippetbtn = editor.CreateCommandButton("Edit Snippet", "snippet.png", "Edit Snippet");
                // Opens this same page as a dialog with no query string, which lands in list mode
                // for choosing a snippet.
                snippetbtn.Attributes["onclick"] = "CuteEditor_GetEditor(this).ShowDialog(null, 'EditContent.aspx', CuteEditor_GetEditor(this), 'dialogWidth:1030px;dialogHeight:350px')";
                nobr.Controls.Add(snippetbtn);

                // The link picker needs a page identifier, so it is offered only while editing
                // page content; the value is URL-encoded before being placed in the dialog
                // address.
                if (Request.QueryString["pageId"] != null)
                {
                    WebControl internalLinkBtn = editor.CreateCommandButton("Insert Link", "insertLink.png", "Insert Link");
                    internalLinkBtn.Attributes["onclick"] = "CuteEditor_GetEditor(this).ShowDialog(null, 'SiteTree.aspx?insertlink=true&CurrentSiteId=" + HttpUtility.UrlEncode(Request.QueryString["pageId"]) + "', CuteEditor_GetEditor(this), 'dialogWidth:400px;dialogHeight:230px')";
                    nobr.Controls.Add(internalLinkBtn);
                }

                //Why go thru internal link page just to pick a document file to insert?
                WebControl insertFile = editor.CreateCommandButton("Insert File", "insertFile.png", "Insert File");
                // Runs the editor's built-in insertdocument command directly instead of opening a
                // separate dialog.
                insertFile.Attributes["onclick"] = "CuteEditor_GetEditor(this).ExecCommand('insertdocument', false, 'insertdocument')";
                nobr.Controls.Add(insertFile);
            }
            
            
        }

        #region " Master Page Events "

        /// <summary>
        /// Handles the refresh button after the client has written a snippet name into
        /// hiddenField_SnippetName. It loads that snippet into session and rebuilds the editor, so
        /// the next save updates the chosen snippet.
        /// </summary>
        protected void OnClick_btn_Refresh(object sender, EventArgs e)
        {
            // The query string is read-only, so the chosen snippet is loaded here as PageLoad does for entityname.
            placeHolderNoName.Visible = false;
            // An unknown name stores whatever GetSnippetByName returns; a null result shows an
            // empty editor and turns the next save into a no-op.
            _snippetData = CMSHelper.Instance.ContentService.GetSnippetByName(UserContextHolder.GetCurrentUserContext(), hiddenField_SnippetName.Value);
            SetupPlaceHolder(Content.Snippet, null);
        }

        /// <summary>
        /// Save button handler. The pageId query value picks page saving; otherwise the snippet in
        /// session is saved.
        /// </summary>
        protected void AddContent(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(Request.QueryString["pageId"]))
            {
                ProcessPostBack();
                // Runs the client close handler after the page data has been uploaded.
                ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "onCloseClient", "onCloseClient();", true);
            }
            else
            {
                // With no snippet chosen in this session, nothing is saved and no client script is
                // registered.
                if (_snippetData != null)
                {
                    Control con = contentscrollpane.FindControl("editContentArea1");
                    // Snippet mode always builds a rich Editor, so the control is cast to Editor
                    // here.
                    _snippetData.Data = ((Editor)con).Text;
                    CMSHelper.Instance.ContentService.UpdateSnippet(UserContextHolder.GetCurrentUserContext(), _snippetData);
                    // Rebuilds the editor from the updated session snippet, so it shows the text
                    // just saved.
                    SetupPlaceHolder(Content.Snippet, null);
                    ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "onCancelCloseClient", "onCancelCloseClient();", true);
                }
            }
        }

        #endregion

    }
}
