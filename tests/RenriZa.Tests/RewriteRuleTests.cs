using RenriZa;
using Xunit;

namespace RenriZa.Tests
{
    public class RewriteRuleTests
    {
        [Fact]
        public void RemoveQueryStringByKeyDropsOnlyThatKey()
        {
            Assert.Equal("http://host/app/page.aspx?b=2", Helper.RemoveQueryStringByKey("http://host/app/page.aspx?a=1&b=2", "a"));
            Assert.Equal("http://host/app/page.aspx", Helper.RemoveQueryStringByKey("http://host/app/page.aspx?a=1", "a"));
        }
    }
}
