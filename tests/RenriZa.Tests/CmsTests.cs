/*
 * Exercises the CMS part of the portal over HTTP through the Site helper: each test signs in,
 * requests pages under /sites and /Frontend, and checks the returned HTML, media type or status.
 * Changes made by one request, such as a new page, an uploaded file or edited content, are read
 * back by a later request in the same test, so the order of calls inside a test matters.
 * Post-backs and uploads take the page text fetched just before them as their first argument, so
 * each form is fetched before it is posted.
 */
using System.Linq;
using System.Net;
using Xunit;

namespace RenriZa.Tests
{
    /// <summary>The CMS sites route (~/sites/...), signed in.</summary>
    public class CmsTests
    {
        [Fact]
        public void SitesRouteServesPageContentResourcesAndStyleSheetsAndRefusesUnknownPages()
        {
            // Site.SignedIn gives a client that has already logged in, and each test gets its own.
            var site = Site.SignedIn();
            // view.html of a page is its rendered content; both the media type and the exact body
            // are checked.
            var view = site.Get("/sites/Intranet/Home/view.html");
            Assert.Equal("text/html", view.Content.Headers.ContentType.MediaType);
            Assert.Equal("<h1>Welcome to the intranet</h1>", Site.Text(view));
            // logo.png is a resource stored with the Home page and is reached by the same folder
            // path as the page.
            var logo = site.Get("/sites/Intranet/Home/logo.png");
            Assert.Equal("image/png", logo.Content.Headers.ContentType.MediaType);
            // 0x89 is the first byte of the PNG signature, so the binary body arrives without
            // being changed by text decoding.
            Assert.Equal(0x89, logo.Content.ReadAsByteArrayAsync().Result[0]);
            // A path with only a folder and a file name under /sites returns the style sheet text
            // unchanged.
            Assert.Equal("body { font-family: sans-serif; }", Site.Text(site.Get("/sites/css/site.css")));
            // An unknown page name is reported as an error heading in the body; only the body is
            // checked, not the status.
            Assert.Equal("<h1>Error : Page not found</h1>", Site.Text(site.Get("/sites/Intranet/Nope/view.html")));
            // A URL that ends at the page folder with no resource name gets its own message,
            // distinct from an unknown page.
            Assert.Equal("<h1>Error : Invalid url, no page resource was specified</h1>", Site.Text(site.Get("/sites/Intranet/Home/")));
        }
    

        [Fact]
        public void PopUpsAddAnAssignmentACommentAndAFileToAPage()
        {
            var site = Site.SignedIn();
            // Form fields are passed as alternating name and value arguments; success is a script
            // that calls FboxClose in the parent window to close the pop-up.
            Assert.Contains("window.parent.FboxClose()", Site.Text(site.PostForm("/Frontend/AddAssignment.aspx?pageId=page-home", "txtTitle", "Review", "editContentArea1", "Please review", "dtnCreate", "Add")));
            Assert.Contains("window.parent.FboxClose()", Site.Text(site.PostForm("/Frontend/AddComment.aspx?pageId=page-home", "txtTitle", "Nice", "editContentArea1", "Good page", "dtnCreate", "Add")));
            // A comment aimed at a page id that does not exist fails with status 500 instead of
            // closing the pop-up.
            Assert.Equal(HttpStatusCode.InternalServerError, site.PostForm("/Frontend/AddComment.aspx?pageId=nope", "txtTitle", "Lost", "dtnCreate", "Add").StatusCode);

            // The upload form is fetched first so its form state can be sent back together with
            // the file.
            string page = Site.Text(site.Get("/Frontend/FileAdd.aspx?pageId=page-home"));
            // The file field takes a field name, a file name and the file contents, followed by
            // the ordinary fields.
            Assert.Contains("window.parent.FboxClose()", Site.Text(site.PostFile(page, "/Frontend/FileAdd.aspx?pageId=page-home", "FileUpload1", "minutes.txt", "minutes of the meeting",
                "txtDescription", "Minutes", "btnSave", "Save")));
            // The uploaded file becomes a resource of the page and is served under the page's
            // /sites path with its contents unchanged.
            Assert.Equal("minutes of the meeting", Site.Text(site.Get("/sites/Intranet/Home/minutes.txt")));
        }
    

        [Fact]
        public void CreatePageAddsAPageUnderTheCurrentOneThatTheSiteThenServes()
        {
            var site = Site.SignedIn();
            // sitePath names the page the new page goes under, and CurrentSiteId names its site.
            const string path = "/Frontend/CreatePage.aspx?sitePath=Intranet/Home&CurrentSiteId=site-intranet";
            string page = Site.Text(site.Get(path));
            // The template list offers tpl-basic, which is the value posted back below.
            Assert.Contains("<option value=\"tpl-basic\">Basic</option>", page);
            // parent=radioCurrentPage places the new page under Intranet/Home, the page named by
            // sitePath.
            string created = Site.Text(site.PostBack(page, path, "txtPageName", "Team", "txtPageDescription", "Our team", "selectPageTemplate", "tpl-basic", "parent", "radioCurrentPage", "dtnCreate", "Create"));
            // After creating the page, the pop-up tells the parent window to open the editor of
            // the new page.
            Assert.Contains("window.parent.UrlUpdate('../../sites/Intranet/Home/Team/EditPage.aspx')", created);
            // The new page's editor links back to its parent's editor one folder up.
            Assert.Contains("<a href=\"../EditPage.aspx\">Home</a>", Site.Text(site.Get("/sites/Intranet/Home/Team/EditPage.aspx")));
            // The basic template renders the page name as a heading and the description as a
            // paragraph.
            Assert.Equal("<h1>Team</h1><p>Our team</p>", Site.Text(site.Get("/sites/Intranet/Home/Team/view.html")));
            // The earlier page text is reused as the form base; omitting txtPageName fails
            // validation with an error in the answer.
            Assert.Contains("Error: Name cannot be empty", Site.Text(site.PostBack(page, path, "parent", "radioCurrentPage", "dtnCreate", "Create")));
        }
    

        [Fact]
        public void EditPageAndSiteTreeShowThePathTheSubPagesAndThePageActions()
        {
            var site = Site.SignedIn();
            const string create = "/Frontend/CreatePage.aspx?sitePath=Intranet/Home&CurrentSiteId=site-intranet";
            // A sub-page named Docs is created first so that the editor and the site tree have a
            // child to list; that response is not checked.
            site.PostBack(Site.Text(site.Get(create)), create, "txtPageName", "Docs", "selectPageTemplate", "tpl-basic", "parent", "radioCurrentPage", "dtnCreate", "Create");

            // The lower-case editpage.aspx and sitetree.aspx show that these routes match the file
            // name regardless of case.
            string edit = Site.Text(site.Get("/sites/Intranet/Home/editpage.aspx"));
            // In the breadcrumb, ancestors link upward with ../ and the current page links to its
            // own editor.
            Assert.Contains("<a href=\"../EditPage.aspx\">Intranet</a> / <a href=\"EditPage.aspx\">Home</a>", edit);
            // The Replace turns class "last" into an empty class, so the check holds wherever Docs
            // falls among the sub-pages.
            Assert.Contains("<li class=\"\"><a href=\"Docs/EditPage.aspx\">Docs</a></li>", edit.Replace("class=\"last\"", "class=\"\""));
            // The comment action opens AddComment in the fbox frame and passes the current page's
            // id.
            Assert.Contains("target=\"fbox\" onclick=\"OpenFacebox()\" href=\"/Frontend/AddComment.aspx?pageId=page-home\"", edit);
            // The editor defines the functions that the pop-ups call on window.parent, including
            // the CancleCloseFacebox spelling used by their scripts.
            foreach (string called in new[] { "function CancleCloseFacebox()", "function FboxClose()", "function UrlUpdate(url)" })
                Assert.Contains(called, edit);
            // The site tree lists the new sub-page with the same relative editor link.
            Assert.Contains("<a href=\"Docs/EditPage.aspx\">Docs</a>", Site.Text(site.Get("/sites/Intranet/Home/sitetree.aspx")));
        }
    

        [Fact]
        public void EditContentListsSnippetsAndSavesASnippetAndAContentArea()
        {
            var site = Site.SignedIn();
            // Without entityname, EditContent lists the snippets as links.
            string list = Site.Text(site.Get("/Frontend/EditContent.aspx"));
            Assert.Contains("<a href=\"?entityname=Footer\" class=\"snippet\">Footer</a>", list);
            // Posting the snippet name in the hidden field together with Refresh loads that
            // snippet into the editor without a new URL.
            Assert.Contains(">Contact the help desk</textarea>", Site.Text(site.PostBack(list, "/Frontend/EditContent.aspx", "hiddenField_SnippetName", "Footer", "btn_Refresh", "Refresh")));

            const string snippet = "/Frontend/EditContent.aspx?entityname=Footer";
            string page = Site.Text(site.Get(snippet));
            Assert.Contains(">Contact the help desk</textarea>", page);
            // The save is checked by reading the snippet again rather than by its own answer.
            site.PostBack(page, snippet, "editContentArea1", "Call the desk", "btnSave", "Save");
            Assert.Contains(">Call the desk</textarea>", Site.Text(site.Get(snippet)));

            // contentData selects which content area of page-news is edited.
            const string area = "/sites/Intranet/News/EditContent.aspx?pageId=page-news&contentData=contentdata1";
            page = Site.Text(site.Get(area));
            // The stored HTML is shown HTML-encoded inside the textarea.
            Assert.Contains(">&lt;h1&gt;News&lt;/h1&gt;</textarea>", page);
            site.PostBack(page, area, "editContentArea1", "No news today", "btnSave", "Save");
            // The saved text replaces the page's view output exactly, with no template wrapping.
            Assert.Equal("No news today", Site.Text(site.Get("/sites/Intranet/News/view.html")));
        }
    

        [Fact]
        public void ActionControllerCallsViewPageRunsADialogAndRefusesAMissingOrUnknownAction()
        {
            var site = Site.SignedIn();
            // The ViewPage action answers with a script that calls callViewPage; the //]]> is the
            // end of the script's CDATA block.
            Assert.Contains("callViewPage();//]]>", Site.Text(site.Get("/Frontend/ActionController.aspx?ActionID=ViewPage&EntityID=page-home")));
            // Both failures appear in the page body in capitals, and the apostrophe arrives
            // encoded as &#39;.
            Assert.Contains("ACTIONID PARAMETER IS EMPTY", Site.Text(site.Get("/Frontend/ActionController.aspx?EntityID=page-home")));
            Assert.Contains("CAN&#39;T FIND ACTION WITH PROVIDED ID", Site.Text(site.Get("/Frontend/ActionController.aspx?ActionID=Nope&EntityID=page-home")));
            // Archive on report-03 shows a confirmation dialog; its controls carry the ctl02
            // prefix, so the posted field names need ctl02$.
            const string dialog = "/Frontend/ActionController.aspx?ActionID=Archive&EntityID=report-03";
            string page = Site.Text(site.Get(dialog));
            Assert.Contains("<span id=\"ctl02_lbMsg\">Archive this report?</span>", page);
            // Cancel answers with CancleCloseFacebox in the parent window, which is what the two
            // tests here expect for an action that does not refresh.
            Assert.StartsWith("<script type='text/javascript'>window.parent.CancleCloseFacebox();</script>", Site.Text(site.PostBack(page, dialog, "ctl02$btnCancel", "Cancel")));

            // The EditMemo dialog takes text, and its OK also ends with CancleCloseFacebox.
            const string memo = "/Frontend/ActionController.aspx?ActionID=EditMemo&EntityID=report-03";
            Assert.StartsWith("<script type='text/javascript'>window.parent.CancleCloseFacebox();</script>",
                Site.Text(site.PostBack(Site.Text(site.Get(memo)), memo, "ctl02$textBox", "From the editor", "ctl02$btnOK", "OK")));
        }

        [Fact]
        public void ActionControllerClosesThePopUpAndReloadsTheEditorAfterAnActionThatRefreshes()
        {
            var site = Site.SignedIn();
            // Unlike Archive and EditMemo, OK on ArchiveAndReload calls FboxClose in the parent
            // window.
            const string dialog = "/Frontend/ActionController.aspx?ActionID=ArchiveAndReload&EntityID=report-03";
            Assert.StartsWith("<script type='text/javascript'>window.parent.FboxClose();</script>",
                Site.Text(site.PostBack(Site.Text(site.Get(dialog)), dialog, "ctl02$btnOK", "OK")));
        }
    }
}
