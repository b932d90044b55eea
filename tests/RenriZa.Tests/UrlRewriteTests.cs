/*
 * The URL rewrite rules are tested through real requests from either a fresh anonymous Site or a
 * signed-in one. A target that this site does not serve shows up as an error page naming that
 * target, which AssertArrivesAt accepts as arrival. Redirects are read through Site.Location
 * rather than followed, except where a test fetches the location itself. Other requests are
 * checked by the text of the page they reach.
 */
using System.Net;
using Xunit;

namespace RenriZa.Tests
{
    /// <summary>
    /// The URL rewrite module and its rules over HTTP: each request arrives at the target its rule
    /// names (a page of this site, RunService, or the "not found" error page naming a target that
    /// another program serves), or is redirected there.
    /// </summary>
    public class UrlRewriteTests
    {
        /// <summary>
        /// Arrival is shown by a 500 response whose body names the target; expected targets are
        /// written in capitals with apostrophes encoded as &amp;#39;, as the error page renders
        /// them.
        /// </summary>
        private static void AssertArrivesAt(Site site, string path, string target)
        {
            var response = site.Get(path);
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Contains(target, Site.Text(response));
        }

        [Fact]
        public void InstanceNameAndAccountParametersReachTheirPages()
        {
            var site = new Site();
            Assert.Contains("<title>Register</title>", Site.Text(site.Get("/Primary/Register.aspx")));
            Assert.Contains("<title>Register</title>", Site.Text(site.Get("/?Register=true")));
            Assert.Contains("Password assistance", Site.Text(site.Get("/?ForgotPassword=true")));
            Assert.Contains("id=\"txt_NewPassword\"", Site.Text(site.Get("/?ChangePassword=true&UserEmail=change@example.com")));

            // A signed-in client that asks for Login=true gets the sign-in page, and its auth
            // cookie is gone afterwards.
            var signedIn = Site.SignedIn("user@example.com", "user123");
            var login = signedIn.Get("/?Login=true");
            Assert.Contains("<title>Sign in</title>", Site.Text(login));
            Assert.Null(signedIn.Cookie(".RENRIZAAUTH"));
        }

        [Fact]
        public void ApiActionsRunTheFlowOrRuleByIdPathOrAlias()
        {
            var site = new Site();
            // The session id comes from a separate sign-in and is passed in the query, so this
            // anonymous client can call the API; Twice is null in every answer because only Name
            // is given.
            string session = Site.Text(Site.LoginForSession("user@example.com", "user123"));
            string api = "&Action=api&outputType=json&sessionId=" + session;
            Assert.Equal("{\"Greeting\":\"Hello, Id\",\"Twice\":null}", Site.Text(site.Get("/?FlowId=flow-greet&Name=Id" + api)));
            Assert.Equal("{\"Greeting\":\"Hello, Path\",\"Twice\":null}", Site.Text(site.Get("/?FlowPath=Public/Greet&Name=Path" + api)));
            Assert.Equal("{\"Greeting\":\"Hello, Alias\",\"Twice\":null}", Site.Text(site.Get("/?FlowAlias=greet&Name=Alias" + api)));
            Assert.Equal("{\"Result\":true}", Site.Text(site.Get("/?RuleId=rule-adult&Age=20" + api)));
            // An unknown alias ends at the error page, which names the alias in capitals.
            AssertArrivesAt(site, "/?FlowAlias=nope" + api, "NO FLOW HAS THE ALIAS NOPE");
        }

        [Fact]
        public void ElementIdsAndPathsArriveAtTheirPortalTargets()
        {
            var site = Site.SignedIn("user@example.com", "user123");
            // A flow id, an element path and the same path under /h/ all arrive at the same
            // run-flow target.
            AssertArrivesAt(site, "/?FlowId=flow-greet", "PATH &#39;/HUI/HOME/RUNFLOW&#39; WAS NOT FOUND.");
            AssertArrivesAt(site, "/Public/Greet", "PATH &#39;/HUI/HOME/RUNFLOW&#39; WAS NOT FOUND.");
            AssertArrivesAt(site, "/h/Public/Greet", "PATH &#39;/HUI/HOME/RUNFLOW&#39; WAS NOT FOUND.");
            // A rule's path with its input in the query runs the rule here and returns XML, with
            // the result nested in a second Result element.
            Assert.Equal("<Result><Result>true</Result></Result>", Site.Text(site.Get("/Public/IsAdult?Age=20")));
            AssertArrivesAt(site, "/?FolderPath=Public", "PATH &#39;/HUI/&#39; WAS NOT FOUND.");
            // A form id is served by this site's designer page, whose parameters appear as
            // comma-separated key=value pairs.
            Assert.Contains(",elementType=form,action=preview,", Site.Text(site.Get("/?FormId=f1")));
            AssertArrivesAt(site, "/?PageId=p1", "PATH &#39;/HUI/HOME/SHOWPAGE&#39; WAS NOT FOUND.");
            AssertArrivesAt(site, "/?ReportId=r1", "PATH &#39;/HUI/HOME/RUNREPORT&#39; WAS NOT FOUND.");
            AssertArrivesAt(site, "/?AssignmentId=a1", "PATH &#39;/HUI/HOME/RUNASSIGNMENT&#39; WAS NOT FOUND.");
            Assert.Contains(",entityId=e1,elementType=entity,action=edit", Site.Text(site.Get("/?EntityId=e1")));
            // A quote in the entity id appears as &quot; in the page, so query values are
            // HTML-encoded before they are written out.
            Assert.Contains(",entityId=e&quot;1,", Site.Text(site.Get("/?EntityId=e%221")));
            // A document id maps to a file path rather than a route, so the error page uses the
            // "file does not exist" wording.
            AssertArrivesAt(site, "/?DocumentId=d1", "THE FILE &#39;/DOCUMENT/GETDOCUMENT.ASPX&#39; DOES NOT EXIST.");
            AssertArrivesAt(site, "/H/?FlowTrackingId=x&StepTrackingId=y", "PATH &#39;/HUI/HOME/RUNFLOWWITHFLOWTRACKINGID&#39; WAS NOT FOUND.");
            // Posting with OutcomePath=Next redirects to the same flow tracking id with the next
            // step's tracking id, and fetching that location serves the root page.
            string nextStep = Site.Location(site.Get("/?action=PostCustomFormDataToFlow&flowTrackingId=form-flow-1&stepTrackingId=step-1&OutcomePath=Next"));
            Assert.Equal("/Primary?FlowTrackingId=form-flow-1&StepTrackingId=step-2", nextStep);
            Assert.Contains(Site.RootPage, Site.Text(site.Get(nextStep)));
        }

        [Fact]
        public void DesignerPageKeepsTheServerParametersAndEachQueryValueWhole()
        {
            var site = Site.SignedIn("user@example.com", "user123");
            // fetcher is set by the server, so a value for it in the query is dropped. The comma
            // in Note is encoded as %2C, so "context=x" stays part of Note and does not become a
            // separate pair in the comma-separated list.
            string page = Site.Text(site.Get("/?FormId=f1&fetcher=elsewhere&Note=a,context=x"));
            Assert.DoesNotContain(",fetcher=elsewhere", page);
            Assert.Contains(",Note=a%2Ccontext=x,", page);
        }

        [Fact]
        public void APageWhoseQueryEndsInAFileNameIsStillRewritten()
        {
            // A query ending in a file name such as a.png is still rewritten, not treated as a
            // request for a static file.
            Assert.Contains("<title>Register</title>", Site.Text(new Site().Get("/?Register=true&logo=a.png")));
        }

        [Fact]
        public void CreatingAnElementOpensItsDesignerOnceAndRefusesATakenId()
        {
            var site = Site.SignedIn("admin@example.com", "admin123");
            // The first request creates the flow and opens its designer in edit mode; repeating it
            // with the same ID fails because that ID is already taken.
            Assert.Contains("registrationId=created-flow,Action=edit,elementType=flow,action=edit,", Site.Text(site.Get("/?ID=created-flow&Type=Flow&Name=Created")));
            AssertArrivesAt(site, "/?ID=created-flow&Type=Flow&Name=Created", "FLOW ALREADY EXISTS FOR ID &#39;CREATED-FLOW&#39;");
        }

        [Fact]
        public void ForceModesHelpAndProfileUrlsArriveAtTheirTargets()
        {
            var site = Site.SignedIn("user@example.com", "user123");
            // Both force modes, /M and /H/, arrive at the same target.
            AssertArrivesAt(site, "/M", "PATH &#39;/HUI/&#39; WAS NOT FOUND.");
            AssertArrivesAt(site, "/H/", "PATH &#39;/HUI/&#39; WAS NOT FOUND.");
            // The Silverlight error page and the InstallSilverlight parameter both serve the page
            // containing the Silverlight control host.
            Assert.Contains("silverlightControlHost", Site.Text(site.Get("/SL/Error.aspx")));
            Assert.Contains("silverlightControlHost", Site.Text(site.Get("/?InstallSilverlight=true")));
            AssertArrivesAt(site, "/Primary/Help/AccountService", "PATH &#39;/PRIMARY/HUI/SERVICEHELP/METHODINFOS&#39; WAS NOT FOUND.");
            AssertArrivesAt(site, "/?ProfileSessionID=1", "PATH &#39;/HUI/PROFILER/PROFILE&#39; WAS NOT FOUND.");
        }

        [Fact]
        public void EngineAddsGroupParametersAndDropsSignInParametersAndTheSession()
        {
            var site = Site.SignedIn("params@example.com", "params123");
            // This user's group adds Theme=Blue, so the engine redirects to the same path with
            // that parameter appended.
            Assert.Equal("/Primary/?Theme=Blue", Site.Location(site.Get("/Primary/")));
            Assert.Equal("/Primary/MyStudio?Theme=Blue", Site.Location(site.Get("/Primary/MyStudio")));
            // UserId and Password are removed from the query, and the redirect goes to an absolute
            // URL keeping only x=1.
            Assert.Equal(Site.Url + "/Register.aspx?x=1", Site.Location(site.Get("/Register.aspx?x=1&UserId=a&Password=b")));
            // clearsession=true redirects to the site root and removes the auth cookie.
            Assert.Equal(Site.Url + "/", Site.Location(site.Get("/?clearsession=true")));
            Assert.Null(site.Cookie(".RENRIZAAUTH"));
        }

        [Fact]
        public void RewritingKeepsWorkingInUnitTestingMode()
        {
            var site = new Site();
            try
            {
                Assert.Contains("<title>Register</title>", Site.Text(site.Get("/Primary/Register.aspx?UnitTesting=1&TestContextId=rewrite-test")));
                // This request carries no mode parameter, so it checks that rewriting still works
                // while the mode set by the previous request is on.
                Assert.Contains("<title>Register</title>", Site.Text(site.Get("/?Register=true")));
            }
            finally
            {
                // Sending UnitTesting=0 in finally turns the mode off even when an assertion above
                // fails.
                site.Get("/Login.aspx?UnitTesting=0");
            }
        }

        [Fact]
        public void FlowVanityUrlOpensTheDesignerPageAndRefusesAnUnknownAlias()
        {
            var site = Site.SignedIn("user@example.com", "user123");
            // The vanity path resolves the alias to its flow id and opens the designer page with
            // the run action.
            Assert.Contains(",elementType=flow,action=run,flowId=flow-greet,", Site.Text(site.Get("/flows/greet")));
            AssertArrivesAt(site, "/flows/nope", "NO FLOW HAS THE ALIAS NOPE");
        }
    }
}
