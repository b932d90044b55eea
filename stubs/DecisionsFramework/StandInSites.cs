// Stand-in for the platform's server, continued: the CMS sites (the seed's Sites: pages by site path
// with their content, attached files, comments and assignments, and the site style sheets).
using System;
using System.Linq;
using System.Xml.Linq;
using DecisionsFramework.Data.DataTypes;

namespace DecisionsFramework
{
    public static partial class StandInServer
    {
        private static XElement FindPage(string pageId)
        {
            var page = Seed.Element("Sites").Elements("Page").FirstOrDefault(p => (string)p.Attribute("id") == pageId);
            if (page == null) throw Fault(30050, "No page was found with id " + pageId);
            return page;
        }

        /// <summary>The id of the page at the site path, or null.</summary>
        internal static string PageIdBySitePath(string sitePath)
        {
            return Seed.Element("Sites").Elements("Page").Where(p => string.Equals((string)p.Attribute("path"), (sitePath ?? "").Trim('/'), StringComparison.OrdinalIgnoreCase))
                .Select(p => (string)p.Attribute("id")).FirstOrDefault();
        }

        internal static string PageContent(string pageId) { return (string)FindPage(pageId).Element("Content"); }

        /// <summary>A file attached to the page, or null.</summary>
        internal static FileData PageFile(string pageId, string name)
        {
            var file = FindPage(pageId).Elements("File").FirstOrDefault(f => string.Equals((string)f.Attribute("name"), name, StringComparison.OrdinalIgnoreCase));
            return file == null ? null : new FileData((string)file.Attribute("name"), Convert.FromBase64String((string)file.Attribute("data")));
        }

        /// <summary>Keeps an assignment, a comment or a file (by its name; it is then served with the page) on the page.</summary>
        internal static void AddToPage(string pageId, XElement item)
        {
            var page = FindPage(pageId);
            lock (sync) page.Add(item);
        }

        internal static string SiteCss(string name)
        {
            return Seed.Element("Sites").Elements("Css").Where(c => string.Equals((string)c.Attribute("name"), name, StringComparison.OrdinalIgnoreCase)).Select(c => c.Value).FirstOrDefault();
        }
    }
}
