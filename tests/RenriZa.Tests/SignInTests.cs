/*
 * Covers the browser sign-in form, Logout and the LoginUserAndGetSessionId route through the Site
 * helper. Sign-in posts the Login page's form together with its view state. Because Site follows
 * no redirects, each step is checked by status, Location and Set-Cookie, then followed by hand. A
 * session id is passed from one Site to a fresh one through the SessionID query key to prove it is
 * still valid or has ended.
 */
using System;
using System.Linq;
using System.Net;
using System.Web;
using Xunit;

namespace RenriZa.Tests
{
    /// <summary>The Login page, Logout and the LoginUserAndGetSessionId route, as a browser or API caller uses them.</summary>
    public class SignInTests
    {
        [Fact]
        public void SignInWithPasswordLandsOnTheInstanceHome()
        {
            var site = new Site();
            var response = site.SignIn("user@example.com", "user123");
            Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            Assert.Equal("/Primary/", Site.Location(response));
            Assert.Equal("user@example.com", site.Cookie("DecisionsUsername"));
            // Once signed in, the instance path with or without its slash and the site root all
            // serve the root page.
            foreach (string home in new[] { "/Primary/", "/", "/Primary" })
                Assert.Contains(Site.RootPage, Site.Text(site.Get(home)));
            Assert.Contains("silverlightControlHost", Site.Text(site.Get("/SL/")));
        }

        [Fact]
        public void WrongPasswordShowsTheErrorAndSignsNobodyIn()
        {
            var site = new Site();
            var response = site.SignIn("user@example.com", "wrong");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains("Invalid User/Password", Site.Text(response));
            Assert.True(Site.SentToLogin(site.Get("/Primary/")));
        }

        [Fact]
        public void RequestValidationLetsMarkupIntoThePasswordButNotAScript()
        {
            // A password holding <b> passes request validation. A <SCRIPT> password, or markup in
            // the user name, is refused with a 500 and the validation message.
            var response = new Site().SignIn("markup@example.com", "a<b>123");
            Assert.Equal("/Primary/", Site.Location(response));
            foreach (var refused in new[] { new Site().SignIn("markup@example.com", "a<SCRIPT>123"), new Site().SignIn("<b>markup@example.com", "a<b>123") })
            {
                Assert.Equal(HttpStatusCode.InternalServerError, refused.StatusCode);
                Assert.Contains("POTENTIALLY DANGEROUS REQUEST.FORM VALUE", Site.Text(refused));
            }
        }

        [Fact]
        public void SignInGoesBackToTheReturnUrl()
        {
            // ReturnUrl %2fPrimary%2fpage decodes to /Primary/page, which becomes the sign-in
            // redirect.
            var response = new Site().SignIn("user@example.com", "user123", "/Login.aspx?ReturnUrl=%2fPrimary%2fpage");
            Assert.Equal("/Primary/page", Site.Location(response));
        }

        [Fact]
        public void RememberMeKeepsAPersistentSessionTicketThatLogoutEnds()
        {
            var site = new Site();
            // The extra fields tick the remember-me box, so the ticket cookie comes back with an
            // expiry.
            var response = site.SignIn("user@example.com", "user123", "/Login.aspx", "cb_remember", "on");
            Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            Assert.Contains(Site.SetCookies(response), c => c.StartsWith(".RENRIZAAUTH=") && c.Contains("expires="));
            Assert.Contains(Site.RootPage, Site.Text(site.Get(Site.Location(response))));
            string session = site.Cookie("DecisionsSessionID");
            Assert.NotNull(session);
            // After Logout, a fresh Site presenting the old session id is sent to sign in, so the
            // session ended on the server and not only in this browser.
            site.Get("/Logout.aspx");
            Assert.True(Site.SentToLogin(new Site().Get("/Primary/?SessionID=" + session)));
        }

        [Fact]
        public void GuestButtonSignsInTheGuest()
        {
            var site = new Site();
            var response = site.PostForm("/Login.aspx", "btn_guest", "Sign in as guest");
            Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            Assert.Contains(Site.RootPage, Site.Text(site.Get(Site.Location(response))));
        }

        [Fact]
        public void LogoutEndsTheSession()
        {
            var site = new Site();
            site.SignIn("user@example.com", "user123");
            // The home page is requested once before DecisionsSessionID is read, as in the
            // remember-me fact.
            site.Get("/Primary/");
            string session = site.Cookie("DecisionsSessionID");
            Assert.NotNull(session);

            var response = site.Get("/Logout.aspx");
            Assert.Equal("/Login.aspx?AutoSignIn=false", Site.Location(response));
            // Logout clears the session cookie by sending it again, empty and with an expiry.
            Assert.Contains(Site.SetCookies(response), c => c.StartsWith("DecisionsSessionID=;") && c.Contains("expires="));
            Assert.True(Site.SentToLogin(site.Get("/Primary/")));
            Assert.True(Site.SentToLogin(new Site().Get("/Primary/?SessionID=" + session)));
        }

        [Fact]
        public void LogoutCarriesTheReturnUrlAndItsQueryToTheLoginPage()
        {
            var response = new Site().Get("/Logout.aspx?ReturnUrl=%2fPrimary%2fpage&tab=2");
            string location = Site.Location(response);
            Assert.StartsWith("/Login.aspx?AutoSignIn=false&ReturnUrl=", location);
            // ReturnUrl is parsed from the redirect's query. The other key tab=2 is appended to it
            // after ?&, giving /Primary/page?&tab=2.
            string returnUrl = HttpUtility.ParseQueryString(location.Substring(location.IndexOf('?')))["ReturnUrl"];
            Assert.Equal("/Primary/page?&tab=2", returnUrl);
        }

        [Fact]
        public void LoginUserAndGetSessionIdGivesASessionThatSessionIdAccepts()
        {
            var response = Site.LoginForSession("user@example.com", "user123");
            Assert.Equal("text/plain", response.Content.Headers.ContentType.MediaType);
            string session = Site.Text(response);
            // The session id is 32 lowercase hexadecimal digits.
            Assert.Matches("^[0-9a-f]{32}$", session);

            var site = new Site();
            Assert.False(Site.SentToLogin(site.Get("/Primary/?SessionID=" + session)));
            // The second request has no key, so it is served on the cookies the first request set.
            Assert.False(Site.SentToLogin(site.Get("/Primary/")));
        }

        [Fact]
        public void LoginUserAndGetSessionIdRefusesAWrongPasswordOrOneInTheUrlThroughTheErrorPage()
        {
            // A wrong posted password and a password sent in the URL both reach the error page
            // with a 500, so the route takes the password only from the posted form.
            foreach (var response in new[] { Site.LoginForSession("user@example.com", "wrong"), new Site().Get("/LoginUserAndGetSessionId?userId=user@example.com&password=user123") })
            {
                Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
                Assert.Contains("INVALID USER NAME OR PASSWORD", Site.Text(response));
            }
        }
    }
}
