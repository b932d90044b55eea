/*
 * Each test drives the site over HTTP through the Site helper and checks the text it returns for
 * the theme list, a theme's XAML, its timestamp, its zipped form and its definition. The same
 * pages are then checked for how a theme is chosen. The stylesheet and the Silverlight splash page
 * follow the portal theme until a themename cookie on the client names another. The internal theme
 * handler and the Silverlight start page are also covered.
 */
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using Xunit;

namespace RenriZa.Tests
{
    /// <summary>The theme handlers (SLUI/themes.xml and the saved themes of the stand-in) and the Silverlight start page.</summary>
    public class ThemesTests
    {
        [Fact]
        public void ThemeHandlerListsBuildsZipsAndDescribesThemes()
        {
            // One signed-in client serves every request here, so a cookie set by one response is
            // in its container for the later requests.
            var site = Site.SignedIn();
            string list = Site.Text(site.Get("/SLUI/ThemeHandler.ashx"));
            Assert.Contains("<Theme Name=\"Default\" ModifiedDate=\"2026-01-01T00:00:00Z\" Id=\"theme-default\" />", list);
            Assert.Contains("<Theme Name=\"Ocean\" ModifiedDate=\"2026-02-01T00:00:00Z\" Id=\"theme-ocean\" />", list);

            Assert.Contains("<Color x:Key=\"PrimaryColor\">#FF2A6EBB</Color>", Site.Text(site.Get("/SLUI/ThemeHandler.ashx?theme=Default&timeSpan=1")));
            string ocean = Site.Text(site.Get("/SLUI/ThemeHandler.ashx?theme=Ocean&timeSpan=1"));
            Assert.Contains("<Color x:Key=\"PrimaryColor\">#FF006994</Color>", ocean);
            Assert.Contains("<Color x:Key=\"BackgroundColor\">#FFFFFFFF</Color>", ocean);
            // With timestamp=1 the handler answers with a bare number for the theme instead of its
            // XAML; the test pins that exact text.
            Assert.Equal("639055008000000000", Site.Text(site.Get("/SLUI/ThemeHandler.ashx?theme=Ocean&timeSpan=1&timestamp=1")));

            // With compress=1 the response is a zip archive rather than text, and it also sets the
            // themename cookie on the client.
            var zipped = site.Get("/SLUI/ThemeHandler.ashx?theme=Ocean&timeSpan=1&compress=1");
            Assert.Equal("Ocean", site.Cookie("themename"));
            // The archive holds an entry named theme.xml whose XAML carries the same Ocean colour
            // as the uncompressed answer.
            var entry = new ZipArchive(new MemoryStream(zipped.Content.ReadAsByteArrayAsync().Result)).GetEntry("theme.xml");
            Assert.Contains("#FF006994", new StreamReader(entry.Open()).ReadToEnd());

            // A themeDefinition request needs no timeSpan and nests the colours under a Colors
            // element.
            Assert.Contains("<Colors><Color x:Key=\"PrimaryColor\">#FF2A6EBB</Color>", Site.Text(site.Get("/SLUI/ThemeHandler.ashx?themeDefinition=Default")));
            // A theme request without timeSpan gets this message in place of the theme, so a
            // client loading a theme must send timeSpan.
            Assert.Contains("TIMESPAN IS NOT PASSED CORRECTLY TO LOAD THE THEME.", Site.Text(site.Get("/SLUI/ThemeHandler.ashx?theme=Ocean")));
            // A signed-in GET loses its userId to the rewrite engine's redirect, so the client posts.
            Assert.Equal("<?xml version=\"1.0\" encoding=\"utf-8\"?><theme name=\"Blue\" />",
                Site.Text(site.Send(new HttpRequestMessage(HttpMethod.Post, Site.Url + "/SLUI/ThemeHandler.ashx?userId=ADMINISTRATOR%20ACCOUNT"))));
        }

        [Fact]
        public void AliasesAndSavedBrushMappingsCopyTheBrushOfTheirColor()
        {
            // In the Ocean theme, both the AccentBrush alias and a saved brush mapping for a form
            // button point at the C-AccentColor resource instead of holding a colour value of
            // their own.
            string ocean = Site.Text(Site.SignedIn().Get("/SLUI/ThemeHandler.ashx?theme=Ocean&timeSpan=1"));
            Assert.Contains("x:Key=\"AccentBrush\" Color=\"{StaticResource C-AccentColor}\"", ocean);
            Assert.Contains("x:Key=\"Form.Button.Background\" Color=\"{StaticResource C-AccentColor}\"", ocean);
        }

        [Fact]
        public void StyleSheetAndSplashScreenFollowTheThemeCookieOrThePortalTheme()
        {
            var site = Site.SignedIn();
            // With no themename cookie the stylesheet uses the portal theme, Default, whose colour
            // matches Default's PrimaryColor without the alpha byte.
            Assert.Equal("body { color: #2a6ebb; }", Site.Text(site.Get("/CssHandler.ashx")));
            Assert.Contains("<TextBlock Text=\"Default\" />", Site.Text(site.Get("/SilverStarterHandler.ashx")));
            // Adding the cookie straight to the client's container switches both the stylesheet
            // and the splash page to Ocean, so the cookie overrides the portal theme.
            site.Cookies.Add(new System.Uri(Site.Url), new Cookie("themename", "Ocean"));
            Assert.Equal("body { color: #006994; }", Site.Text(site.Get("/CssHandler.ashx")));
            string splash = Site.Text(site.Get("/SilverStarterHandler.ashx"));
            Assert.Contains("<GradientStop Color=\"#FF006994\" Offset=\"0\" />", splash);
            Assert.Contains("<TextBlock Text=\"Ocean\" />", splash);
        }

        [Fact]
        public void InternalThemeHandlerSerializesTheDefaultThemeForLocalCallers()
        {
            // This handler serializes the theme as Name and Path elements, unlike the attribute
            // list that ThemeHandler.ashx returns.
            string theme = Site.Text(Site.SignedIn().Get("/SLUI/InternalThemeHandler.ashx"));
            Assert.Contains("<Name>Default</Name>", theme);
            Assert.Contains("<Path>Themes/Default/Colors.xaml</Path>", theme);
        }

        [Fact]
        public void SilverlightStartPageHostsTheClientWithTheServerTitle()
        {
            // The start page embeds the server's title and sizes the Silverlight host to stretch.
            string page = Site.Text(Site.SignedIn().Get("/SLUI/Default.aspx"));
            Assert.Contains("RenriZa", page);
            Assert.Contains("data-sizing=\"Stretch\"", page);
            Assert.Contains("id=\"__slObjectBody\"", page);
        }
    }
}
