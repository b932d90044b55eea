/*
 * Drives the site's pages that need no sign-in over HTTP with the Site helper, checking markup,
 * redirects, cookies and page-method JSON answers. Each check starts its own Site, so cookies
 * never carry over from another fact. Site follows no redirects, so a redirect is read from its
 * Location header. One fact needs a second server whose service host manager cannot be reached,
 * named by NO_SHM_SITE_URL. The support fact reads the mail pickup folder through Site.LastMailTo.
 */
using System;
using System.Net;
using System.Net.Http;
using Xunit;

namespace RenriZa.Tests
{
    /// <summary>Windows sign-in, the information pages, the error pages and the health check.</summary>
    public class InfoPagesTests
    {
        [Fact]
        public void WindowsLoginAnswersXmlAndTheTestPageNamesTheContextUser()
        {
            // The page answers an empty decisions document as text/xml. The text comparison is
            // exact, so any added whitespace or element fails it.
            var response = new Site().Get("/WindowsLogin.aspx");
            Assert.Equal("text/xml", response.Content.Headers.ContentType.MediaType);
            Assert.Equal("<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?><decisions></decisions>", Site.Text(response));

            // A fresh Site carries no cookies, so the test page finds neither a context user nor a
            // session user and prints both messages.
            string test = Site.Text(new Site().Get("/WindowsLoginTest.aspx"));
            Assert.Contains("No username found in the current context.", test);
            Assert.Contains("No user found in session variables", test);
        }

        [Fact]
        public void CannotUsePortalNamesTheUserAndItsButtonSignsOut()
        {
            var site = new Site();
            // The query value x%26y decodes to x&y, and the page must HTML-encode it back to
            // x&amp;y, so this also checks that the e-mail is escaped in the markup.
            Assert.Contains("User x&amp;y@example.com has no rights to Login to Portal", Site.Text(site.Get("/CannotUsePortal.aspx?UserEmail=x%26y@example.com")));
            // PostForm loads the page first so the post carries its view state; the button then
            // redirects to the sign-in page with automatic sign-in turned off.
            Assert.Equal("/Login.aspx?AutoSignIn=false", Site.Location(site.PostForm("/CannotUsePortal.aspx", "btn_login_submit", "Sign in")));
        }

        [Fact]
        public void UnsupportedBrowserReturnsOnlyToThisHost()
        {
            // Each call uses a new Site: it loads the page with the given Referer, posts the
            // continue button back on that same page, and returns the redirect target.
            Func<string, string> continueFrom = referrer =>
            {
                var site = new Site();
                var request = new HttpRequestMessage(HttpMethod.Get, Site.Url + "/UnSupportedBrowser.aspx");
                request.Headers.Referrer = new Uri(referrer);
                string page = Site.Text(site.Send(request));
                return Site.Location(site.PostBack(page, "/UnSupportedBrowser.aspx", "btn_continue", "Continue"));
            };
            // A referrer on the site's own host comes back unchanged, query included; one on
            // another host falls back to Default.aspx.
            Assert.Equal(Site.Url + "/Primary/page?a=1", continueFrom(Site.Url + "/Primary/page?a=1"));
            Assert.Equal("/Default.aspx", continueFrom("http://elsewhere.example.com/Primary/"));
        }

        [Fact]
        public void DirectorHandsTheQueryWithoutTheInstanceNameToRedirectPortal()
        {
            var site = new Site();
            site.SignIn("user@example.com", "user123");
            var response = site.Get("/Director.aspx?instancename=Primary&tab=2");
            // The instancename key is taken out of the query, so only ?tab=2 reaches the
            // RedirectPortal call, and the instance is passed as its own argument.
            Assert.Contains("RedirectPortal('','?tab=2','Primary','studio');", Site.Text(response));
            Assert.Equal("true", site.Cookie("InSession"));
            Assert.Contains("Your session has expired", Site.Text(new Site().Get("/InvalidSession.aspx")));
        }

        [Fact]
        public void ErrorPagesShowTheErrorAndSendSupportData()
        {
            Assert.Contains("An unexpected error has occured", Site.Text(new Site().Get("/DecisionsError.aspx")));
            string error = Site.Text(new Site().Get("/Error.aspx"));
            Assert.Contains("An unexpected error has occured", error);
            Assert.Contains("Welcome", error);

            // Page methods answer in ASP.NET's JSON envelope, with the result wrapped in a d
            // property; the {} body calls the method with no arguments.
            var sent = new Site().PostJson("/Error.aspx/SendSupport", "{}");
            Assert.Equal("{\"d\":\"Your Support Request Has Been Sent\"}", Site.Text(sent));
            // LastMailTo returns the newest pickup-folder message whose To line is the support
            // address, or null when none matches.
            Assert.Contains("Subject: Support data", Site.LastMailTo("support@example.com"));
        }

        [Fact]
        public void ErrorPageOffersARetryWhenTheServiceHostManagerIsDown()
        {
            // Asking this second site for Login.aspx yields the error page instead of the sign-in
            // form.
            string page = Site.Text(new Site(Environment.GetEnvironmentVariable("NO_SHM_SITE_URL")).Get("/Login.aspx"));
            Assert.Contains("<span id=\"lblMessageTitle\">UNABLE TO CONNECT TO SERVICE HOST MANAGER</span>", page);
            Assert.Contains("id=\"RetryButton\"", page);
            // The retry button takes the place of the sign-in button, so both its presence and the
            // other's absence are checked.
            Assert.DoesNotContain("id=\"LoginButton\"", page);
        }

        [Fact]
        public void HealthCheckReportsAuthenticationFileSystemDatabaseAndMemory()
        {
            string page = Site.Text(new Site().Get("/HealthCheck.aspx"));
            Assert.Contains("Authentication mode: Forms", page);
            Assert.Contains("healthy OK", page);
            var site = new Site();
            // Each detail comes from a page method posted with an empty argument object. Only the
            // start of a JSON field is matched, since row counts and memory figures vary from run
            // to run.
            Assert.Contains("{\"TableName\":\"Accounts\",\"RowCount\":", Site.Text(site.PostJson("/HealthCheck.aspx/GetDatabaseDetails", "{}")));
            Assert.Contains("\"IsHealthy\":true", Site.Text(site.PostJson("/HealthCheck.aspx/GetFileSystemDetails", "{}")));
            Assert.Contains("\"AvailableMemory\":", Site.Text(site.PostJson("/HealthCheck.aspx/GetMemoryDetals", "{}")));
        }
    }
}
