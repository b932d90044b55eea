using System.Threading;
using Xunit;

namespace RenriZa.Tests
{
    /// <summary>The platform's events reaching the site's background listener (Code/CacheEventListener).</summary>
    public class PlatformEventsTests
    {
        /// <summary>Saves the designer settings through the REST API, until the studio URL shows the portal read them (the listener registers some seconds after start).</summary>
        private static bool SaveUntilStudioFollows(Site site, string session, string technology, string shows)
        {
            for (int i = 0; i < 60; i++)
            {
                site.PostJson("/Primary/REST/PortalSettingsService/SaveDesignerSettings?sessionid=" + session + "&outputtype=json",
                    "{\"settings\":{\"StudioTechnology\":\"" + technology + "\",\"DefaultDesignFolder\":\"public-folder\"}}");
                Thread.Sleep(1000);
                if (Site.Text(site.Get("/Primary/studio/")).Contains(shows)) return true;
            }
            return false;
        }

        [Fact]
        public void SavedDesignerSettingsReachThePortalThroughTheEventListener()
        {
            var site = Site.SignedIn("admin@example.com", "admin123");
            string session = Site.Text(Site.LoginForSession("admin@example.com", "admin123"));
            Assert.Contains("ForceHTML=true", Site.Text(site.Get("/Primary/studio/")));
            try
            {
                Assert.True(SaveUntilStudioFollows(site, session, "Silverlight", "silverlightControlHost"));
            }
            finally
            {
                Assert.True(SaveUntilStudioFollows(site, session, "Html", "ForceHTML=true"));
            }
        }
    }
}
