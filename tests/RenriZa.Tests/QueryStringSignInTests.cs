/*
 * Checks that the site signs a browser in from query-string keys only when they carry proof: a
 * matching password, guest access, a public folder, a guest assignment, or a session id. Each case
 * uses a fresh Site and reads the outcome with SentToLogin, where a 302 to Login.aspx means not
 * signed in. Later facts check that a ticket for another instance or a locked portal signs the
 * user out. Another checks that a key obtained from the service host manager over SOAP signs the
 * user in.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace RenriZa.Tests
{
    /// <summary>Global's sign-in from the query string and its checks of the forms ticket on every request.</summary>
    public class QueryStringSignInTests
    {
        [Theory]
        [InlineData("/Primary/?UserId=user@example.com&Password=user123", false)]
        [InlineData("/Primary/?UserId=user@example.com&Password=wrong", false)]
        [InlineData("/Primary/?Guest=true", true)]
        [InlineData("/Primary/?folderid=public-folder", true)]
        [InlineData("/Primary/?folderid=private-folder", false)]
        [InlineData("/Primary/?assignmentid=guest-assignment", true)]
        [InlineData("/Primary/?assignmentid=user-assignment", false)]
        [InlineData("/Primary/?SessionID=not-a-session", false)]
        public void QueryStringSignsInOnlyWithValidProof(string url, bool signedIn)
        {
            // The result is negated, so true means the request was served rather than sent to sign
            // in.
            Assert.Equal(signedIn, !Site.SentToLogin(new Site().Get(url)));
        }

        [Fact]
        public void UserIdSignsInWithThePasswordPostedInTheForm()
        {
            var site = new Site();
            // The page text is empty, so only the Password field is posted, and the user id comes
            // from the query.
            Assert.Contains(Site.RootPage, Site.Text(site.PostBack("", "/Primary/?UserId=user@example.com", "Password", "user123")));
            Assert.False(Site.SentToLogin(site.Get("/Primary/")));
        }

        [Fact]
        public void NamedSessionSignsInLikeSessionId()
        {
            string session = Site.Text(Site.LoginForSession("admin@example.com", "admin123"));
            var site = new Site();
            Assert.False(Site.SentToLogin(site.Get("/Primary/?NamedSession=" + session)));
            Assert.NotNull(site.Cookie("DecisionsSessionID"));
        }

        [Fact]
        public void TicketForAnUnknownInstanceIsSignedOut()
        {
            var site = new Site();
            // Sign-in still redirects here, so a ticket is issued; the next request under Primary
            // is the one that must reject it.
            Assert.Equal(HttpStatusCode.Found, site.SignIn("user@example.com", "user123", "/Login.aspx?InstanceName=Elsewhere").StatusCode);
            Assert.True(Site.SentToLogin(site.Get("/Primary/")));
        }

        [Fact]
        public void LockedPortalSignsTheUserOut()
        {
            var site = new Site();
            // The locked user still gets a redirect from sign-in, and the next request to
            // Login.aspx ends in the signed-out redirect.
            Assert.Equal(HttpStatusCode.Found, site.SignIn("locked@example.com", "locked123").StatusCode);
            var response = site.Get("/Login.aspx");
            Assert.Equal("/Login.aspx?AutoSignIn=false", Site.Location(response));
        }

        [Fact]
        public void SecuredUserKeyFromTheServiceHostManagerSignsIn()
        {
            string envelope = "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><CreateSecuredUserContextKey xmlns=\"http://tempuri.org/\">"
                + "<emailAddress>user@example.com</emailAddress><instanceName>Primary</instanceName></CreateSecuredUserContextKey></s:Body></s:Envelope>";
            // SHM_URL is the service host manager's SOAP endpoint, and the envelope asks it for a
            // key for this user and instance.
            var request = new HttpRequestMessage(HttpMethod.Post, Environment.GetEnvironmentVariable("SHM_URL")) { Content = new StringContent(envelope, Encoding.UTF8, "text/xml") };
            request.Headers.Add("SOAPAction", "\"http://tempuri.org/IServerConfigurationService/CreateSecuredUserContextKey\"");
            string reply = new HttpClient().SendAsync(request).Result.Content.ReadAsStringAsync().Result;
            // The key is taken from the XML reply and its entities are decoded. It is then
            // URL-encoded so its characters survive the query string.
            string key = WebUtility.HtmlDecode(Regex.Match(reply, "<CreateSecuredUserContextKeyResult>([^<]+)<").Groups[1].Value);

            Assert.False(Site.SentToLogin(new Site().Get("/Primary/?SecuredUserKey=" + WebUtility.UrlEncode(key))));
        }
    }
}
