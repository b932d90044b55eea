using System.Net;
using Xunit;

namespace RenriZa.Tests
{
    /// <summary>The mobile portal under ~/IPhone/, as a phone browser uses it.</summary>
    public class MobilePortalTests
    {
        private const string Field = "ctl00$bodyPlaceHolder$";

        private static Site SignedIn()
        {
            var site = new Site();
            var response = site.PostForm("/IPhone/Login.aspx", Field + "tbUserName", "user@example.com", Field + "tbPassword", "user123", Field + "btnLogin", "Sign in");
            Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            return site;
        }

        [Fact]
        public void LoginSignsInAndRefusesAWrongPassword()
        {
            Assert.Equal("/IPhone/Folders.aspx", Site.Location(SignedIn().Get("/IPhone/")));
            var site = new Site();
            string refused = Site.Text(site.PostForm("/IPhone/Login.aspx", Field + "tbUserName", "user@example.com", Field + "tbPassword", "wrong", Field + "btnLogin", "Sign in"));
            Assert.Contains("Invalid User/Password", refused);
            Assert.True(Site.SentToLogin(site.Get("/IPhone/Folders.aspx")));
        }

        [Fact]
        public void FoldersShowsTheTreeRecentFoldersAndFavoritesThatCanBeAddedAndRemoved()
        {
            var site = SignedIn();
            string folders = Site.Text(site.Get("/IPhone/Folders.aspx"));
            Assert.Contains("<a href=\"Folder.aspx?foldersPath=Public/Reports\">Reports</a>", folders);
            Assert.Contains("folderId=reports-folder&amp;operation=Add-To-Favorites", folders);
            Assert.DoesNotContain("folderId=reports-folder&amp;operation=Remove-From-Favorites", folders);

            Assert.Equal("/IPhone/Folders.aspx", Site.Location(site.Get("/IPhone/FavoritesController.aspx?folderId=reports-folder&operation=Add-To-Favorites")));
            Assert.Contains("folderId=reports-folder&amp;operation=Remove-From-Favorites", Site.Text(site.Get("/IPhone/Folders.aspx")));
            site.Get("/IPhone/FavoritesController.aspx?folderId=reports-folder&operation=Remove-From-Favorites");
            Assert.DoesNotContain("folderId=reports-folder&amp;operation=Remove-From-Favorites", Site.Text(site.Get("/IPhone/Folders.aspx")));
        }
    }
}
