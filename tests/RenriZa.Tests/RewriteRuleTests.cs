/*
 * Runs rewrite rules directly in the test process, without the site, on an HttpContext built from
 * a SimpleWorkerRequest for an application at the root.
 */
using System.IO;
using System.Web;
using System.Web.Hosting;
using RenriZa.RewriteURL;
using RenriZa.RewriteURL.Rules;
using Xunit;

namespace RenriZa.Tests
{
    /// <summary>Rewrite rules whose result the site does not show, run on a request of an application at the root.</summary>
    public class RewriteRuleTests
    {
        private static RewriteContext Request(string page)
        {
            // HttpContext.Current is set before the RewriteContext is made, so the request for
            // page is in place when a rule runs. The temp path serves as the physical folder, and
            // output goes to a throwaway writer.
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("/", Path.GetTempPath(), page, "", new StringWriter()));
            return new RewriteContext(new RewriteEngine());
        }

        [Fact]
        public void NoSLSendsThePathToTheHtmlPortalAndForcesNoSilverlight()
        {
            var context = Request("NoSL/Home");
            Assert.True(new ForceNoSLRule().IsMatch(context));
            Assert.Equal("/HUI/Home", context.Location);
            Assert.Equal("true", context.QueryString["ForceNoSL"]);
        }

        [Fact]
        public void RemovingAQueryKeyFromARelativeUrlKeepsTheRest()
        {
            Assert.Equal("Register.aspx?x=1", Helper.RemoveQueryStringByKey("Register.aspx?x=1&UserId=a", "UserId"));
        }
    }
}
