/*
 * Exercises the mobile portal under /IPhone/ with the Site helper: signing in on its own page,
 * browsing folders and favorites, paging folder content and search results, filtering, and report
 * previews. Most facts start from SignedInOnMobile, which posts the mobile sign-in form and
 * requires a 302. Form posts go through PostBack on a page already loaded, so its view state
 * travels with the posted fields. Posted names start with the master-page prefix held in Field.
 */
using System.Net;
using Xunit;

namespace RenriZa.Tests
{
    /// <summary>The mobile portal under ~/IPhone/, as a phone browser uses it.</summary>
    public class MobilePortalTests
    {
        /// <summary>
        /// This is the naming prefix the mobile master page puts before each control in its body,
        /// so every posted control name must start with it.
        /// </summary>
        private const string Field = "ctl00$bodyPlaceHolder$";

        [Fact]
        public void LoginSignsInAndRefusesAWrongPassword()
        {
            var site = new Site();
            var signedIn = site.PostForm("/IPhone/Login.aspx", Field + "tbUserName", "user@example.com", Field + "tbPassword", "user123", Field + "btnLogin", "Sign in");
            // Site follows no redirects, so the sign-in redirect target is requested by hand and
            // must serve the application's root page.
            Assert.Contains(Site.RootPage, Site.Text(site.Get(Site.Location(signedIn))));
            // With a ticket, the mobile root redirects to the folder list.
            Assert.Equal("/IPhone/Folders.aspx", Site.Location(site.Get("/IPhone/")));
            site = new Site();
            string refused = Site.Text(site.PostForm("/IPhone/Login.aspx", Field + "tbUserName", "user@example.com", Field + "tbPassword", "wrong", Field + "btnLogin", "Sign in"));
            Assert.Contains("Invalid User/Password", refused);
            // The refused attempt left no ticket, so the folder list sends this fresh Site to sign
            // in.
            Assert.True(Site.SentToLogin(site.Get("/IPhone/Folders.aspx")));
        }

        [Fact]
        public void LoginTicketCarriesASessionThatTheLaterPagesUse()
        {
            var site = Site.SignedInOnMobile("user@example.com", "user123");
            Assert.Contains(">Reports</a>", Site.Text(site.Get("/IPhone/Folders.aspx")));
            Assert.NotNull(site.Cookie("DecisionsSessionID"));
        }

        [Fact]
        public void FoldersShowsTheTreeRecentFoldersAndFavoritesThatCanBeAddedAndRemoved()
        {
            var site = Site.SignedInOnMobile("user@example.com", "user123");
            string folders = Site.Text(site.Get("/IPhone/Folders.aspx"));
            Assert.Contains("<a href=\"Folder.aspx?foldersPath=Public/Reports\">Reports</a>", folders);
            // Before the folder is a favorite, only its add link shows. The & appears as &amp;
            // because the link sits in HTML.
            Assert.Contains("folderId=reports-folder&amp;operation=Add-To-Favorites", folders);
            Assert.DoesNotContain("folderId=reports-folder&amp;operation=Remove-From-Favorites", folders);

            // The favorites controller applies the operation and redirects back to the folder
            // list. The following reads check that the remove link replaces the add link and then
            // disappears again once the folder is removed.
            Assert.Equal("/IPhone/Folders.aspx", Site.Location(site.Get("/IPhone/FavoritesController.aspx?folderId=reports-folder&operation=Add-To-Favorites")));
            Assert.Contains("folderId=reports-folder&amp;operation=Remove-From-Favorites", Site.Text(site.Get("/IPhone/Folders.aspx")));
            site.Get("/IPhone/FavoritesController.aspx?folderId=reports-folder&operation=Remove-From-Favorites");
            Assert.DoesNotContain("folderId=reports-folder&amp;operation=Remove-From-Favorites", Site.Text(site.Get("/IPhone/Folders.aspx")));
        }
    

        [Fact]
        public void FolderListsItsVisibleContentInPagesWithItsActionsAndDescription()
        {
            var site = Site.SignedInOnMobile("user@example.com", "user123");
            string first = Site.Text(site.Get("/IPhone/Folder.aspx?foldersPath=Public/Reports"));
            // The first page lists Report 01 to Report 10 and stops before 11, so a page holds ten
            // entries. The hidden Old report stays out until the filter asks for it.
            Assert.Contains("IPhone/Item.aspx?foldersPath=Public/Reports&entityId=report-01\">Report 01</a>", first);
            Assert.Contains(">Report 10</a>", first);
            Assert.DoesNotContain(">Report 11</a>", first);
            Assert.DoesNotContain("Old report", first);
            Assert.Contains("IPhone/Folder.aspx?foldersPath=Public/Reports&CurrentPage=2\">2</a>", first);
            Assert.Contains("<li class=\"action\" data-navigation=''>New folder</li>", first);
            Assert.Contains("<div class=\"details\"><p>The monthly reports</p></div>", first);

            // Controls inside the filter user control get this nested prefix on top of Field.
            const string filter = Field + "userFilter$";
            // Posting __EVENTTARGET with the apply link's name raises that link's postback event.
            // Choosing the Report type and ticking the show-hidden box brings Old report into the
            // list.
            string filtered = Site.Text(site.PostBack(first, "/IPhone/Folder.aspx?foldersPath=Public/Reports", "__EVENTTARGET", filter + "lbApplyFilter",
                filter + "ddlFilterClassList", "Report", filter + "cbShowHiddenn", "on"));
            Assert.Contains(">Old report</a>", filtered);
            // The chosen type is still selected when another folder is opened, so the filter
            // outlives the page that set it.
            Assert.Contains("<option selected=\"selected\" value=\"Report\">Report</option>", Site.Text(site.Get("/IPhone/Folder.aspx?foldersPath=Public")));
            // Posting the placeholder type sets the filter back before the paging checks below.
            site.PostBack(filtered, "/IPhone/Folder.aspx?foldersPath=Public/Reports", "__EVENTTARGET", filter + "lbApplyFilter", filter + "ddlFilterClassList", "Select Type");

            string second = Site.Text(site.Get("/IPhone/Folder.aspx?foldersPath=Public/Reports&CurrentPage=2"));
            Assert.Contains(">Report 11</a>", second);
            Assert.DoesNotContain(">Report 01</a>", second);
            // An unknown folder path redirects to the folder list instead of showing an empty
            // page.
            Assert.Equal("/IPhone/Folders.aspx", Site.Location(site.Get("/IPhone/Folder.aspx?foldersPath=Nope")));
        }

        [Fact]
        public void FolderNamesWithAnAmpersandOrPlusSignKeepTheirLinks()
        {
            var site = Site.SignedInOnMobile("user@example.com", "user123");
            // R%26D decodes to R&D. The link to its child C++ must escape & as %26 and each + as
            // %2b; unescaped, the query would read them as a separator and as spaces.
            Assert.Contains("IPhone/Folder.aspx?foldersPath=R%26D/C%2b%2b\">C++</a>", Site.Text(site.Get("/IPhone/Folder.aspx?foldersPath=R%26D")));
            var cpp = site.Get("/IPhone/Folder.aspx?foldersPath=R%26D/C%2b%2b");
            // No Location means the child folder was shown rather than the browser being sent back
            // to the folder list.
            Assert.Null(Site.Location(cpp));
            Assert.Contains("IPhone/Folder.aspx?foldersPath=R%26D\">&lt;</a>", Site.Text(cpp));
            // Search's Back link points to the last folder opened, still escaped, so that folder
            // is remembered between requests.
            Assert.Contains("IPhone/Folder.aspx?foldersPath=R%26D/C%2b%2b\">Back</a>", Site.Text(site.Get("/IPhone/Search.aspx")));
        }

        [Fact]
        public void ItemShowsTheEntityWithItsActionsAndDescription()
        {
            var site = Site.SignedInOnMobile("user@example.com", "user123");
            string item = Site.Text(site.Get("/IPhone/Item.aspx?foldersPath=Public/Reports&entityId=report-03"));
            Assert.Contains("<h2>Report 03</h2>", item);
            Assert.Contains(">Run report</li>", item);
            Assert.Contains(">Edit memo</li>", item);
            Assert.Contains("<div class=\"details\"><p>Monthly figures 03</p></div>", item);
            // An unknown entity id redirects to the folder list.
            Assert.Equal("/IPhone/Folders.aspx", Site.Location(site.Get("/IPhone/Item.aspx?foldersPath=Public/Reports&entityId=nope")));
        }
    

        [Fact]
        public void SearchFindsEntitiesByNameAndTypeInPagesAndShowsNothingForAnUnknownTerm()
        {
            var site = Site.SignedInOnMobile("user@example.com", "user123");
            string first = Site.Text(site.Get("/IPhone/Search.aspx?searchStr=report"));
            Assert.Contains("<li data-id=\"report-10\">Report 10</li>", first);
            Assert.DoesNotContain("report-11", first);
            // The pager link is absolute, carries the request's host and may hold extra slashes.
            // The regex keeps only the part from IPhone/Search.aspx up to CurrentPage=2.
            var next = System.Text.RegularExpressions.Regex.Match(first, "href=\"http://[^/]+/+(IPhone/Search.aspx\\?[^\"]*CurrentPage=2)\"").Groups[1].Value;
            // The link sits in an attribute, so HTML-decoding turns &amp; back into & before the
            // link is requested.
            Assert.Contains("<li data-id=\"report-11\">Report 11</li>", Site.Text(site.Get("/" + WebUtility.HtmlDecode(next))));
            // Report%2001 decodes to Report 01, and the type is added as a second filter;
            // report-02 must then be absent.
            string typed = Site.Text(site.Get("/IPhone/Search.aspx?searchStr=Report%2001&type=DecisionsFramework.Design.Report.Report"));
            Assert.Contains("<li data-id=\"report-01\">Report 01</li>", typed);
            Assert.DoesNotContain("report-02", typed);
            Assert.DoesNotContain("<li data-id", Site.Text(site.Get("/IPhone/Search.aspx?searchStr=zzz")));
            // C%2b%2b decodes to C++, and the search box must echo the term unchanged.
            Assert.Contains("value=\"C++\"", Site.Text(site.Get("/IPhone/Search.aspx?searchStr=C%2b%2b")));
            string folder = Site.Text(site.Get("/IPhone/Folder.aspx?foldersPath=Public"));
            // The search bar on a folder page redirects to Search.aspx with the term escaped, so
            // R&D becomes R%26D.
            var bar = site.PostBack(folder, "/IPhone/Folder.aspx?foldersPath=Public", Field + "searchBar$tbSearch", "R&D", Field + "searchBar$btnSearch", "Search");
            Assert.Equal("/IPhone/Search.aspx?searchStr=R%26D", Site.Location(bar));

            // The advanced query names every filter, empty ones included, and counts the created
            // and modified windows in years.
            const string advanced = "/IPhone/Search.aspx?searchStr=Report%201&type=&createdBy=&modifiedBy=&createdInUnit=Years&modifiedInUnit=Years";
            // The created and modified windows cut the same search at different reports, so each
            // date field is checked on its own.
            string created = Site.Text(site.Get(advanced + "&createdIn=50&modifiedIn="));
            Assert.Contains("data-id=\"report-10\"", created);
            Assert.DoesNotContain("data-id=\"report-11\"", created);
            string modified = Site.Text(site.Get(advanced + "&createdIn=&modifiedIn=50"));
            Assert.Contains("data-id=\"report-11\"", modified);
            Assert.DoesNotContain("data-id=\"report-12\"", modified);
            // %40 decodes to @. A creator filter on the admin account keeps report-10, while the
            // user account finds nothing.
            Assert.Contains("data-id=\"report-10\"", Site.Text(site.Get(advanced.Replace("createdBy=", "createdBy=admin%40example.com") + "&createdIn=&modifiedIn=")));
            Assert.DoesNotContain("<li data-id", Site.Text(site.Get(advanced.Replace("createdBy=", "createdBy=user%40example.com") + "&createdIn=&modifiedIn=")));
            // Posting the advanced search box redirects to a query built from it, with the space
            // written as +. Only the start is checked because the remaining filters follow.
            var posted = site.PostBack(first, "/IPhone/Search.aspx?searchStr=report", Field + "tbAdvancedSearchText", "Report 01", Field + "bAdvancedSearch", "Search");
            Assert.StartsWith("/IPhone/Search.aspx?searchStr=Report+01&", Site.Location(posted));
        }
    

        [Fact]
        public void ReportPreviewListsTheReportRowsAndARowsEntityActions()
        {
            var site = Site.SignedInOnMobile("user@example.com", "user123");
            string report = Site.Text(site.Get("/IPhone/ReportPreview.aspx?foldersPath=Public/Reports&entityID=report-01"));
            Assert.Contains(">January: 120</a>", report);
            // A row that names another entity links to Item.aspx with action=1 and no folder path,
            // which is why its query starts with ?&.
            Assert.Contains("IPhone/Item.aspx?&entityId=report-01&action=1\">February: 95, see Report 02</a>", report);
            Assert.Contains(">Run report</li>", Site.Text(site.Get("/IPhone/Item.aspx?entityId=report-01&action=1&foldersPath=Public/Reports")));
        }
    }
}
