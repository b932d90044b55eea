/*
 * Checks the portal's handlers for logos, images, file downloads, DLL and element-registration
 * archives, the Silverlight host pages, the HTML editor and assembly resources, each by an HTTP
 * request and assertions on its bytes, headers or status. Two helpers decode responses: AssertPng
 * reads a PNG's size from its header, and SingleEntry opens a zip body that must hold exactly one
 * entry. Most tests sign in as the default user; the logo test uses anonymous clients, and the
 * element-registration test compares two users.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

namespace RenriZa.Tests
{
    /// <summary>The logo, image, file, DLL and element-registration handlers and the assembly resources, as the portal calls them.</summary>
    public class FilesAndImagesTests
    {
        /// <summary>The answer is a PNG of that size (read from its IHDR chunk).</summary>
        private static void AssertPng(HttpResponseMessage response, int width, int height)
        {
            Assert.Equal("image/png", response.Content.Headers.ContentType.MediaType);
            byte[] png = response.Content.ReadAsByteArrayAsync().Result;
            // 0x89 followed by "PNG" in ASCII is the start of the PNG signature.
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, png.Take(4).ToArray());
            // After the 8-byte signature come the 4-byte chunk length and the 4-byte IHDR type, so
            // the big-endian width fills bytes 16 to 19; a width of 8, for example, is stored as
            // 00 00 00 08.
            Assert.Equal(width, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
            // The height follows directly in bytes 20 to 23.
            Assert.Equal(height, (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23]);
        }

        private static ZipArchiveEntry SingleEntry(HttpResponseMessage response)
        {
            // Single throws when the zip holds no entries or more than one, so this call also
            // checks the entry count.
            return new ZipArchive(new MemoryStream(response.Content.ReadAsByteArrayAsync().Result)).Entries.Single();
        }

        [Fact]
        public void GetLogoServesTheLogoAndTheLoginLogoEachFromTheSettings()
        {
            // GetLogo answers without sign-in; loginlogo=1 selects a different image from the
            // settings.
            byte[] logo = new Site().Get("/GetLogo.ashx").Content.ReadAsByteArrayAsync().Result;
            byte[] loginLogo = new Site().Get("/GetLogo.ashx?loginlogo=1").Content.ReadAsByteArrayAsync().Result;
            Assert.Equal(0x89, logo[0]);
            Assert.NotEqual(logo, loginLogo);
            // A third fetch returns the same bytes as the first, so repeated requests are
            // consistent.
            Assert.Equal(logo, new Site().Get("/GetLogo.ashx").Content.ReadAsByteArrayAsync().Result);
        }

        [Fact]
        public void ImageHandlersServeDocumentsStoredImagesSvgFilesAndProxiedImages()
        {
            var site = Site.SignedIn();
            // A stored document is served as a PNG at its own 4 by 4 size by both handlers.
            AssertPng(site.Get("/ImageHandler.ashx?documentid=doc-green"), 4, 4);
            AssertPng(site.Get("/SvgImage.axd?documentId=doc-green"), 4, 4);
            // With svgFile, width and height set the size of the output; img-green is rendered at
            // 8 by 6.
            AssertPng(site.Get("/SvgImage.axd?svgFile=img-green&width=8&height=6"), 8, 6);
            // svgFile also takes a folder path such as svg/circle.
            AssertPng(site.Get("/SvgImage.axd?svgFile=svg/circle&width=32&height=32"), 32, 32);
            // The proxy fetches the site's own logo by its full URL and returns it as a 4 by 4
            // PNG.
            AssertPng(site.Get("/ImageProxy.ashx?image=" + WebUtility.UrlEncode(Site.Url + "/GetLogo.ashx")), 4, 4);
            // A non-HTTP scheme such as ftp fails with status 500.
            Assert.Equal(HttpStatusCode.InternalServerError, site.Get("/ImageProxy.ashx?image=ftp://127.0.0.1/x.png").StatusCode);
            // An address of the server's own network other than the site itself (here the Service Host Manager) is refused.
            Assert.Contains("BAD REQUEST", Site.Text(site.Get("/ImageProxy.ashx?image=" + WebUtility.UrlEncode(System.Environment.GetEnvironmentVariable("SHM_URL")))));
        }

        [Fact]
        public void FilesDownloadWholeAndByRange()
        {
            var site = Site.SignedIn();
            // ActionUniqueName together with EntityID selects the download, which is sent as an
            // attachment under its stored name.
            var whole = site.Get("/GetFile.ashx?ActionUniqueName=DownloadFile&EntityID=file-notes");
            Assert.Equal("attachment; filename=notes.txt", whole.Content.Headers.ContentDisposition.ToString());
            Assert.Equal(60000, Site.Text(whole).Length);
            // Leaving out ActionUniqueName returns a plain text message instead of the file.
            Assert.Equal("Query params are not valid.", Site.Text(site.Get("/GetFile.ashx?EntityID=file-notes")));

            Assert.Equal(60000, Site.Text(site.Get("/LargeFileHandler.ashx?fileReferenceId=file-notes")).Length);
            var request = new HttpRequestMessage(HttpMethod.Get, Site.Url + "/LargeFileHandler.ashx?fileReferenceId=file-notes");
            // A range from byte 59990 with no end asks for the rest of the 60000-byte file, which
            // is its last 10 bytes.
            request.Headers.Range = new System.Net.Http.Headers.RangeHeaderValue(59990, null);
            var part = site.Send(request);
            Assert.Equal(HttpStatusCode.PartialContent, part.StatusCode);
            // The answer is 206, and Content-Range gives the inclusive last byte 59999 and the
            // total of 60000.
            Assert.Equal("bytes 59990-59999/60000", part.Content.Headers.ContentRange.ToString());
            Assert.Equal("0123456789", Site.Text(part));
            // Without fileReferenceId the handler answers with a plain message; "Refrence" is
            // spelled as the handler sends it.
            Assert.Equal("FileRefrenceId is missing", Site.Text(site.Get("/LargeFileHandler.ashx")));
        }

        [Fact]
        public void FilesWithoutExtensionDownloadAndFailedDownloadsNameNoCause()
        {
            var site = Site.SignedIn();
            // A file stored without an extension still downloads with its contents.
            Assert.Equal("Read me", Site.Text(site.Get("/LargeFileHandler.ashx?fileReferenceId=file-readme")));
            var large = site.Get("/LargeFileHandler.ashx?fileReferenceId=file-none");
            Assert.Equal(HttpStatusCode.InternalServerError, large.StatusCode);
            // Both handlers answer status 500 with a fixed message that gives no cause.
            Assert.Equal("The file could not be served.", Site.Text(large));
            var file = site.Get("/GetFile.ashx?ActionUniqueName=DownloadFile&EntityID=file-none");
            Assert.Equal(HttpStatusCode.InternalServerError, file.StatusCode);
            Assert.Equal("The file could not be downloaded.", Site.Text(file));
        }

        [Fact]
        public void DllAndElementRegistrationHandlersZipWhatTheyServe()
        {
            var site = Site.SignedIn();
            // Without dllName the handler returns an XML list of the DLLs it can serve.
            Assert.Contains("<FileName>DecisionsFramework.dll</FileName>", Site.Text(site.Get("/DllsHandler.axd")));
            var dll = site.Get("/DllsHandler.axd?dllName=DecisionsFramework.dll&timespan=7");
            // The file name is the DLL name followed by the timespan value and .comps; for
            // example, DecisionsFramework.dll and 7 give DecisionsFramework.dll7.comps.
            Assert.Equal("attachment; filename=DecisionsFramework.dll7.comps", dll.Content.Headers.ContentDisposition.ToString());
            Assert.Equal("DecisionsFramework.dll7.comps", SingleEntry(dll).Name);

            // The entry name is the id without its hyphen, a dot and the timespan; flow-greet and
            // 7 give flowgreet.7.
            var registration = SingleEntry(site.Get("/ElementRegistrationHandler.axd?id=flow-greet&timespan=7"));
            Assert.Equal("flowgreet.7", registration.Name);
            Assert.Contains("<ComponentRegistrationId>flow-greet</ComponentRegistrationId>", new StreamReader(registration.Open()).ReadToEnd());
            // isConfigData=1 adds .data to that name and returns the configuration instead of the
            // registration.
            var configuration = SingleEntry(site.Get("/ElementRegistrationHandler.axd?id=flow-greet&timespan=7&isConfigData=1"));
            Assert.Equal("flowgreet.7.data", configuration.Name);
            Assert.Contains("expression=\"'Hello, ' + Name\"", new StreamReader(configuration.Open()).ReadToEnd());
            // Without timespan the request fails with status 500.
            Assert.Equal(HttpStatusCode.InternalServerError, site.Get("/ElementRegistrationHandler.axd?id=flow-greet").StatusCode);
        }

        [Fact]
        public void ElementRegistrationIsServedOnlyToUsersWhoMayReadIt()
        {
            const string path = "/ElementRegistrationHandler.axd?id=rule-payroll&timespan=25";
            // The admin account may read rule-payroll and gets its archive.
            Assert.Equal("rulepayroll.25", SingleEntry(Site.SignedIn("admin@example.com", "admin123").Get(path)).Name);
            // The default user is refused with status 500 rather than 403.
            Assert.Equal(HttpStatusCode.InternalServerError, Site.SignedIn().Get(path).StatusCode);
        }

        [Fact]
        public void SilverlightHostPagesCarryTheInitParametersOfTheRequest()
        {
            var site = Site.SignedIn();
            string designer = Site.Text(site.Get("/?FormId=f1"));
            // FormId is carried into the Designer form action, with registrationId set to the same
            // value.
            Assert.Contains("action=\"/SLUI/Designer.aspx?FormId=f1&amp;registrationId=f1\"", designer);
            // initParams begins with a 32-digit hexadecimal context, and a form is opened for
            // preview.
            Assert.Matches("id=\"__initParams\" value=\"context=[0-9a-f]{32},.*,elementType=form,action=preview,", designer);
            Assert.Contains("id=\"__slObjectBody\"", designer);
            // The friendly path /flows/greet becomes a flow run with flowId flow-greet.
            Assert.Contains(",elementType=flow,action=run,flowId=flow-greet,", Site.Text(site.Get("/flows/greet")));

            string entity = Site.Text(site.Get("/?EntityId=e1"));
            // The entity page names its field initParams rather than giving it the id
            // __initParams, and opens the entity for editing.
            Assert.Matches("name=\"initParams\" value=\"context=[0-9a-f]{32},.*,entityId=e1,elementType=entity,action=edit", entity);
            // Designer.aspx requested directly is 404, so it is reached only through the rewritten
            // root URLs.
            Assert.Equal(HttpStatusCode.NotFound, site.Get("/SLUI/Designer.aspx").StatusCode);
        }

        [Fact]
        public void EditHtmlEditsTheTextOfAnAction()
        {
            var site = Site.SignedIn();
            const string path = "/EditHtml.aspx?actionUniqueName=EditNotes&entityId=e1";
            string page = Site.Text(site.Get(path));
            // The page shows the action's label and its current text for the entity.
            Assert.Contains("<span id=\"labActionLabel\">Notes</span>", page);
            Assert.Contains(">Remember the milk</textarea>", page);
            // A successful save answers with a script that closes the editor window.
            Assert.Contains("window.close();", Site.Text(site.PostBack(page, path, "htmlEditor", "Buy bread", "Button1", "Save")));
            // The new text is read back by fetching the same editor again.
            Assert.Contains(">Buy bread</textarea>", Site.Text(site.Get(path)));
        }

        [Fact]
        public void EditHtmlSendsEachWindowsTextToItsOwnAction()
        {
            var site = Site.SignedIn();
            const string memo = "/EditHtml.aspx?actionUniqueName=EditMemo&entityId=report-04";
            string first = Site.Text(site.Get(memo));
            // A second editor for another action is opened in the same session between the first
            // window's fetch and its save.
            site.Get("/EditHtml.aspx?actionUniqueName=EditNotes&entityId=e1");
            // The first window's save must still reach EditMemo and not the action that was opened
            // later.
            Assert.Contains("window.close();", Site.Text(site.PostBack(first, memo, "htmlEditor", "From the first window", "Button1", "Save")));
            Assert.Contains(">From the first window</textarea>", Site.Text(site.Get(memo)));
        }

        [Fact]
        public void AssemblyResourcesAreServedFromAppResource()
        {
            // webform.js is served from the System.Web assembly at the App_Resource path, starting
            // with its header comment.
            Assert.StartsWith("/*\n * WebForm.js", Site.Text(Site.SignedIn().Get("/App_Resource/System.Web/webform.js")));
            // A cursor resource from System.Windows.Forms is not served with status 200.
            Assert.NotEqual(HttpStatusCode.OK, Site.SignedIn().Get("/App_Resource/System.Windows.Forms/System.Windows.Forms.SplitterNS.cur").StatusCode);
        }
    }
}
