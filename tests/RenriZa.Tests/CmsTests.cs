using Xunit;

namespace RenriZa.Tests
{
    /// <summary>The CMS sites route (~/sites/...), signed in.</summary>
    public class CmsTests
    {
        [Fact]
        public void SitesRouteServesPageContentResourcesAndStyleSheetsAndRefusesUnknownPages()
        {
            var site = new Site();
            site.Get("/Primary/?SessionID=" + Site.Text(site.Get("/LoginUserAndGetSessionId?userId=user@example.com&password=user123")));
            var view = site.Get("/sites/Intranet/Home/view.html");
            Assert.Equal("text/html", view.Content.Headers.ContentType.MediaType);
            Assert.Equal("<h1>Welcome to the intranet</h1>", Site.Text(view));
            var logo = site.Get("/sites/Intranet/Home/logo.png");
            Assert.Equal("image/png", logo.Content.Headers.ContentType.MediaType);
            Assert.Equal(0x89, logo.Content.ReadAsByteArrayAsync().Result[0]);
            Assert.Equal("body { font-family: sans-serif; }", Site.Text(site.Get("/sites/css/site.css")));
            Assert.Equal("<h1>Error : Page not found</h1>", Site.Text(site.Get("/sites/Intranet/Nope/view.html")));
            Assert.Equal("<h1>Error : Invalid url, no page resource was specified</h1>", Site.Text(site.Get("/sites/Intranet/Home/")));
        }
    }
}
