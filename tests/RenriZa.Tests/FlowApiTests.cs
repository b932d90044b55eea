/*
 * Calls the flow, rule and service endpoints the way an outside API caller would: mostly with new
 * anonymous Site instances that prove themselves with a session id from LoginForSession or with
 * credentials in the request. Session gets that id, Get follows one redirect issued by the rewrite
 * engine, Post sends a raw body with an optional SOAPAction header, and Pair builds form fields.
 * Inputs arrive as query values, XML, JSON or form bodies, and each test checks the exact output
 * the flow or service returns.
 */
using System.Net;
using System.Net.Http;
using System.Text;
using Xunit;

namespace RenriZa.Tests
{
    /// <summary>The flow and rule API (RunService, DescribeService, PostDataToFlow, PostCustomFormDataToFlow), the REST and API modules and the OAuth callback, as API callers use them.</summary>
    public class FlowApiTests
    {
        private static string Session()
        {
            // LoginForSession returns a response whose body text is the session id.
            return Site.Text(Site.LoginForSession("user@example.com", "user123"));
        }

        /// <summary>A GET that follows the redirect by which the rewrite engine drops the sessionId once the request has signed in.</summary>
        private static HttpResponseMessage Get(string path)
        {
            // A new Site per call means no sign-in is carried over from any earlier request.
            var site = new Site();
            var response = site.Get(path);
            // Only a single 302 is followed, to the path and query in Location, which drops the
            // sessionId once the request has signed in.
            return response.StatusCode == HttpStatusCode.Found ? site.Get(response.Headers.Location.PathAndQuery) : response;
        }

        private static HttpResponseMessage Post(string path, HttpContent content, string soapAction = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, Site.Url + path) { Content = content };
            // SOAPAction is added only when given, for the SOAP proxy tests.
            if (soapAction != null) request.Headers.Add("SOAPAction", soapAction);
            return new Site().Send(request);
        }

        [Fact]
        public void RunServiceRunsAFlowByGetAndByPostWithXmlAndJson()
        {
            string session = Session();
            // Query values other than sessionId and outputType become flow inputs; Count=2 gives
            // Twice 4.
            var get = Get("/RunService/Public/Greet?sessionId=" + session + "&outputType=json&Name=Ann&Count=2");
            Assert.Equal("application/json", get.Content.Headers.ContentType.MediaType);
            Assert.Equal("{\"Greeting\":\"Hello, Ann\",\"Twice\":4}", Site.Text(get));

            // Children of the Object element become inputs; Count=5 gives Twice 10, and XML output
            // uses a Result root element.
            var xml = Post("/RunService/Public/Greet?sessionId=" + session + "&outputType=xml",
                new StringContent("<Object><Name>Bo</Name><Count>5</Count></Object>", Encoding.UTF8, "text/xml"));
            Assert.Equal("<Result><Greeting>Hello, Bo</Greeting><Twice>10</Twice></Result>", Site.Text(xml));

            // As a form post, the inputs travel as JSON in serviceInput; Age 20 gives true.
            var json = Post("/RunService/Public/IsAdult", new FormUrlEncodedContent(new[] {
                Pair("sessionId", session), Pair("outputType", "json"), Pair("serviceInput", "{\"Age\": 20}") }));
            Assert.Equal("{\"Result\":true}", Site.Text(json));
        }

        [Fact]
        public void RunServiceRefusesAWrongSessionAndAnUnknownPathAndRunsAnElementById()
        {
            var wrongSession = new Site().Get("/RunService/Public/Greet?sessionId=wrong&Name=Ann");
            // A bad session id is refused with status 500 and a plain text message.
            Assert.Equal(HttpStatusCode.InternalServerError, wrongSession.StatusCode);
            Assert.Equal("Invalid or expired session", Site.Text(wrongSession));

            string session = Session();
            // An unknown path is reported in the body with the path it searched.
            Assert.Equal("No flow or rule was found at 'Public/Nope'.", Site.Text(Get("/RunService/Public/Nope?sessionId=" + session)));
            // An element can also be run by componentRegistrationId and elementtype instead of a
            // path; Age=3 gives false.
            Assert.Equal("{\"Result\":false}", Site.Text(Get("/RunService?sessionId=" + session + "&componentRegistrationId=rule-adult&elementtype=Rule&Age=3&outputType=json")));
        }

        [Fact]
        public void DescribeServiceDescribesTheFlowInputsForASession()
        {
            string described = Site.Text(Post("/DescribeService/Public/Greet", new FormUrlEncodedContent(new[] { Pair("sessionId", Session()) })));
            // The description gives a sample GET URL with placeholders for the session and the
            // output type, plus default inputs: null for text and 0 for a number, all
            // HTML-encoded.
            Assert.Contains("/RunService/Public/Greet?sessionId=&#39;valid user session id&#39;&amp;outputType=&#39;json OR xml&#39;&amp;Name=null&amp;Count=0", described);
            // It also shows the same inputs as an XML body and as JSON.
            Assert.Contains("&lt;Object&gt;&lt;Name&gt;null&lt;/Name&gt;&lt;Count&gt;0&lt;/Count&gt;&lt;/Object&gt;", described);
            Assert.Contains("{\"Name\":null,\"Count\":0}", described);

            // Without a sessionId the service answers with a plain message instead of a
            // description.
            Assert.Equal("Query params are not valid.", Site.Text(new Site().Get("/DescribeService/Public/Greet")));
        }

        [Fact]
        public void PostDataToFlowHandsTheBodyAndQueryToTheFlowByPathAliasAndId()
        {
            // No session is sent; the flow joins the Tag query value to the body text.
            Assert.Equal("t1: payload text", Site.Text(Post("/PostDataToFlow/Public/Receive?Tag=t1", new StringContent("payload text"))));
            // FlowAlias chooses the flow instead of a path.
            Assert.Equal("t2: by alias", Site.Text(Post("/PostDataToFlow?FlowAlias=receive&Tag=t2", new StringContent("by alias"))));
            // FlowId with a GET and query inputs also runs the flow.
            Assert.Equal("Hello, Id", Site.Text(new Site().Get("/PostDataToFlow?FlowId=flow-greet&Name=Id")));
        }

        [Fact]
        public void PostCustomFormDataToFlowAnswersEachInstructionOfTheCompletedStep()
        {
            var site = new Site();
            // Login.aspx with SessionID signs this Site in, and the step requests below are made
            // on that same Site.
            site.Get("/Login.aspx?SessionID=" + Session());
            // The URL ends with OutcomePath=, so each call appends the outcome to take.
            const string step = "/PostCustomFormDataToFlow?flowTrackingId=form-flow-1&stepTrackingId=step-1&preferedmode=H&Name=Zed&OutcomePath=";
            // The Next outcome redirects to the next step, keeping the preferred mode H in the
            // path.
            Assert.Equal("/Primary/H/?FlowTrackingId=form-flow-1&StepTrackingId=step-2", Site.Location(site.Get(step + "Next")));
            // The External outcome is sent to CannotUsePortal.aspx.
            Assert.Equal("/CannotUsePortal.aspx", Site.Location(site.Get(step + "External")));
            // The End outcome answers with a form that posts to RunFlowWithInstruction.
            Assert.Contains("<form method='post' action='/Primary/H/Home/RunFlowWithInstruction' id='myform'>", Site.Text(site.Get(step + "End")));
            // The Greet outcome completes the flow and returns its output as XML.
            var completed = site.Get(step + "Greet");
            Assert.Equal("application/xml", completed.Content.Headers.ContentType.MediaType);
            Assert.Contains("<OutputValue xsi:type=\"xsd:string\">Hello, Zed</OutputValue>", Site.Text(completed));

            // Leaving out stepTrackingId fails with status 500, and the message names the
            // parameter in capitals.
            var missing = site.Get("/PostCustomFormDataToFlow?flowTrackingId=form-flow-1");
            Assert.Equal(HttpStatusCode.InternalServerError, missing.StatusCode);
            Assert.Contains("THE REQUIRED PARAMETER &#39;STEPTRACKINGID&#39; HAS NOT BEEN SPECIFIED", Site.Text(missing));
        }

        [Fact]
        public void RestModuleRunsServiceMethodsAndRefusesAUserMethodWithoutCredentials()
        {
            // sessionid and outputtype in the query authenticate and select JSON, which is sent as
            // text/json with a quoted string.
            var json = new Site().Get("/Primary/REST/AccountService/GetCurrentAccountID?sessionid=" + Session() + "&outputtype=json");
            Assert.Equal("text/json", json.Content.Headers.ContentType.MediaType);
            Assert.Equal("\"user@example.com\"", Site.Text(json));

            // The credentials and output type can also travel as elements of an XML Parameters
            // body.
            var xml = Post("/Primary/REST/AccountService/GetCurrentAccount", new StringContent(
                "<Parameters><userid>user@example.com</userid><password>user123</password><outputtype>xml</outputtype></Parameters>", Encoding.UTF8, "text/xml"));
            Assert.Contains("<FirstName>Uma</FirstName>", Site.Text(xml));

            // This method needs no authentication and answers in plain text.
            Assert.Equal("Name of your first pet?", Site.Text(new Site().Get("/Primary/REST/AccountService/GetSecurityQuestionForAccount?userId=pat@example.com")));

            // Both with no credentials and with credentials only in the query string, the method
            // is refused with 403 and the same message.
            foreach (var refused in new[] { new Site().Get("/Primary/REST/AccountService/GetCurrentAccount"), new Site().Get("/Primary/REST/AccountService/GetCurrentAccount?userid=user@example.com&password=user123") })
            {
                Assert.Equal(HttpStatusCode.Forbidden, refused.StatusCode);
                Assert.Equal("Authentication parameter not passed for this service method.", Site.Text(refused));
            }

            var unknown = new Site().Get("/Primary/REST/AccountService/NoSuchMethod?sessionid=" + Session());
            // An unknown method fails with status 500 and a body that is not an HTML error page.
            Assert.Equal(HttpStatusCode.InternalServerError, unknown.StatusCode);
            Assert.DoesNotContain("<html", Site.Text(unknown));
        }

        [Fact]
        public void RestModuleRunsAMethodWithoutParametersForAnyoneAndTakesAnEmptyXmlBodyAndAFormPostWithACharset()
        {
            // A method without parameters answers an anonymous caller; the boolean is written as
            // False.
            Assert.Equal("False", Site.Text(new Site().Get("/Primary/REST/SupportService/IsSimulatedOutageActive")));

            string session = Session();
            // An empty Parameters body still lets the sessionid and outputtype in the query apply.
            var empty = Post("/Primary/REST/AccountService/GetCurrentAccountID?sessionid=" + session + "&outputtype=json", new StringContent("<Parameters></Parameters>", Encoding.UTF8, "text/xml"));
            Assert.Equal("\"user@example.com\"", Site.Text(empty));
            // StringContent adds a charset to the form content type; the body is URL-encoded JSON
            // that holds the parameters.
            var form = Post("/Primary/REST/AccountService/GetCurrentAccountID", new StringContent(
                WebUtility.UrlEncode("{\"sessionid\":\"" + session + "\",\"outputtype\":\"json\"}"), Encoding.UTF8, "application/x-www-form-urlencoded"));
            Assert.Equal("\"user@example.com\"", Site.Text(form));
        }

        [Fact]
        public void ApiModuleHostsTheServiceThenRedirectsAGetAndProxiesAPost()
        {
            // A GET hosts the named service and then redirects to that same URL.
            Assert.Equal(Site.Url + "/Primary/API/Echo", Site.Location(new Site().Get("/Primary/API/Echo")));
            // A service name that does not exist is 404.
            Assert.Equal(HttpStatusCode.NotFound, new Site().Get("/Primary/API/Nope").StatusCode);
            var proxied = Post("/Primary/API/Echo", new StringContent("<ping>1</ping>", Encoding.UTF8, "text/xml"), "urn:Ping");
            // The proxied service echoes the service name and the SOAPAction, with the posted XML
            // escaped as text.
            Assert.Equal("<Received service=\"Echo\" action=\"urn:Ping\">&lt;ping&gt;1&lt;/ping&gt;</Received>", Site.Text(proxied));
        }

        [Fact]
        public void ApiModuleAnswersAnErrorWhenTheProxiedPostFails()
        {
            // The GET hosts Echo before the post below.
            new Site().Get("/Primary/API/Echo");
            // The service the stand-in hosts refuses a name in another case (400), which the module takes.
            var refused = Post("/Primary/API/echo", new StringContent("<ping>1</ping>", Encoding.UTF8, "text/xml"), "urn:Ping");
            // The module answers with 404.
            Assert.Equal(HttpStatusCode.NotFound, refused.StatusCode);
        }

        [Fact]
        public void DateTimeSurrogateLeavesAMinimumDateWithoutSetterAsItIs()
        {
            // An anonymous type has read-only properties, so Due has no setter.
            var value = new { Due = System.DateTime.MinValue };
            // Assert.Same shows that the surrogate returns the very same object rather than a
            // copy.
            Assert.Same(value, new RenriZa.API.DateTimeSurrogate().GetObjectToSerialize(value, typeof(object)));
        }

        [Fact]
        public void HandleTokenProcessesTheOAuthCallback()
        {
            // code and state give the success text, which has two spaces after the first sentence.
            Assert.Equal("Token processed successfully.  You may close this window.", Site.Text(new Site().Get("/HandleToken.aspx?code=abc&state=s1")));
            // An error parameter gives a message that starts with this text; "occured" is spelled
            // as the page sends it.
            Assert.StartsWith("An error occured processing the call back", Site.Text(new Site().Get("/HandleToken.aspx?error=access_denied")));
        }

        private static System.Collections.Generic.KeyValuePair<string, string> Pair(string key, string value)
        {
            // Shorthand for the form fields given to FormUrlEncodedContent.
            return new System.Collections.Generic.KeyValuePair<string, string>(key, value);
        }
    }
}
