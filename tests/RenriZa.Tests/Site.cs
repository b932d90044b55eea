using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace RenriZa.Tests
{
    /// <summary>A browser session against the started site (SITE_URL): keeps cookies, follows no redirects.</summary>
    public class Site
    {
        public static readonly string Url = (Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080").TrimEnd('/');
        public readonly CookieContainer Cookies = new CookieContainer();
        /// <summary>The test run's second site, whose server hosts the instances Primary and Second.</summary>
        public static readonly string MultiInstanceUrl = (Environment.GetEnvironmentVariable("MULTI_SITE_URL") ?? "").TrimEnd('/');
        /// <summary>A mark of the application's root page (Default.aspx, the client host).</summary>
        public const string RootPage = "id=\"enableGPUAcceleration\"";
        private readonly HttpClient client;
        private readonly string baseUrl;

        public Site(string baseUrl = null)
        {
            this.baseUrl = baseUrl ?? Url;
            client = new HttpClient(new HttpClientHandler { CookieContainer = Cookies, AllowAutoRedirect = false });
        }

        public HttpResponseMessage Get(string path)
        {
            return client.GetAsync(baseUrl + path).Result;
        }

        public HttpResponseMessage Send(HttpRequestMessage request)
        {
            return client.SendAsync(request).Result;
        }

        public static string Text(HttpResponseMessage response)
        {
            return response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>Loads the page, then posts its form back with its hidden fields and the given fields.</summary>
        public HttpResponseMessage PostForm(string path, params string[] fields)
        {
            return PostBack(Text(Get(path)), path, fields);
        }

        /// <summary>Posts the form of a page already loaded (its view state carries the step it is on).</summary>
        public HttpResponseMessage PostBack(string page, string path, params string[] fields)
        {
            return client.PostAsync(baseUrl + path, new FormUrlEncodedContent(FormValues(page, fields))).Result;
        }

        /// <summary>Posts the form of a page already loaded as multipart data, with a file in its upload field.</summary>
        public HttpResponseMessage PostFile(string page, string path, string fileField, string fileName, string fileText, params string[] fields)
        {
            var form = new MultipartFormDataContent();
            foreach (var value in FormValues(page, fields)) form.Add(new StringContent(value.Value), value.Key);
            form.Add(new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(fileText)), fileField, fileName);
            return client.PostAsync(baseUrl + path, form).Result;
        }

        /// <summary>The page's hidden fields, overlaid with the given name/value pairs.</summary>
        private static Dictionary<string, string> FormValues(string page, string[] fields)
        {
            var values = Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"")
                .Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
            for (int i = 0; i < fields.Length; i += 2) values[fields[i]] = fields[i + 1];
            return values;
        }

        /// <summary>Calls a page method (ScriptManager EnablePageMethods) as its script does.</summary>
        public HttpResponseMessage PostJson(string path, string json)
        {
            return client.PostAsync(baseUrl + path, new StringContent(json, System.Text.Encoding.UTF8, "application/json")).Result;
        }

        /// <summary>The newest e-mail the site sent to the address (the mail pickup folder, MAIL_DIR).</summary>
        public static string LastMailTo(string address)
        {
            return System.IO.Directory.GetFiles(Environment.GetEnvironmentVariable("MAIL_DIR") ?? "/tmp/renriza-mail", "*.eml")
                .OrderByDescending(System.IO.File.GetLastWriteTimeUtc).Select(System.IO.File.ReadAllText)
                .FirstOrDefault(m => m.Contains("To: " + address + "\r\n"));
        }

        /// <summary>LoginUserAndGetSessionId's answer: the user id in the query, the password in the posted form.</summary>
        public static HttpResponseMessage LoginForSession(string user, string password)
        {
            return new Site().PostBack("", "/LoginUserAndGetSessionId?userId=" + user, "password", password);
        }

        /// <summary>A browser signed in with a session from LoginUserAndGetSessionId (the SessionID query sign-in).</summary>
        public static Site SignedIn(string user = "user@example.com", string password = "user123")
        {
            var site = new Site();
            site.Get("/Primary/?SessionID=" + Text(LoginForSession(user, password)));
            return site;
        }

        /// <summary>A phone browser signed in on the mobile portal's own sign-in page.</summary>
        public static Site SignedInOnMobile(string user, string password)
        {
            var site = new Site();
            const string field = "ctl00$bodyPlaceHolder$";
            var response = site.PostForm("/IPhone/Login.aspx", field + "tbUserName", user, field + "tbPassword", password, field + "btnLogin", "Sign in");
            Xunit.Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            return site;
        }

        public HttpResponseMessage SignIn(string user, string password, string path = "/Login.aspx", params string[] fields)
        {
            return PostForm(path, new[] { "txt_login_username", user, "txt_login_password", password, "btn_login_submit", "Sign in" }.Concat(fields).ToArray());
        }

        public string Cookie(string name)
        {
            Cookie cookie = Cookies.GetCookies(new Uri(baseUrl))[name];
            return cookie == null ? null : cookie.Value;
        }

        /// <summary>True when forms authentication sent the request to the sign-in page.</summary>
        public static bool SentToLogin(HttpResponseMessage response)
        {
            return response.StatusCode == HttpStatusCode.Found && response.Headers.Location.OriginalString.Contains("Login.aspx");
        }

        public static string Location(HttpResponseMessage response)
        {
            return response.Headers.Location == null ? null : response.Headers.Location.OriginalString;
        }

        public static IEnumerable<string> SetCookies(HttpResponseMessage response)
        {
            IEnumerable<string> values;
            return response.Headers.TryGetValues("Set-Cookie", out values) ? values : new string[0];
        }
    }
}
