/*
 * Runs the sign-in path on the second server named by MULTI_SITE_URL, which hosts the Primary and
 * Second instances. One Site carries its cookies across Login, InstanceSelection and the chosen
 * instance, so each step relies on the one before it.
 */
using System.Net;
using Xunit;

namespace RenriZa.Tests
{
    /// <summary>Sign-in on a server hosting several instances: Login, then InstanceSelection, then the chosen instance.</summary>
    public class InstanceSelectionTests
    {
        [Fact]
        public void SignInOnAMultiInstanceServerLetsTheUserPickTheInstance()
        {
            var site = new Site(Site.MultiInstanceUrl);
            // A wrong password leaves the user on the form with a 200, and only the right one
            // redirects to the instance picker.
            Assert.Equal(HttpStatusCode.OK, site.SignIn("user@example.com", "wrong").StatusCode);
            Assert.Equal("/InstanceSelection.aspx", Site.Location(site.SignIn("user@example.com", "user123")));

            string page = Site.Text(site.Get("/InstanceSelection.aspx"));
            Assert.Contains("<option value=\"Primary\">Primary</option>", page);
            Assert.Contains("<option value=\"Second\">Second</option>", page);
            Assert.Equal("/Second/", Site.Location(site.PostBack(page, "/InstanceSelection.aspx", "select_instance", "Second", "btn_login_submit", "Sign in")));
            Assert.Equal("Second", site.Cookie("InstanceName"));
            Assert.False(Site.SentToLogin(site.Get("/Second/")));
        }

        [Fact]
        public void InstanceSelectionWithoutASignedInUserSaysSo()
        {
            string page = Site.Text(new Site(Site.MultiInstanceUrl).PostForm("/InstanceSelection.aspx", "btn_login_submit", "Sign in"));
            Assert.Contains("Username is not provided", page);
        }
    }
}
