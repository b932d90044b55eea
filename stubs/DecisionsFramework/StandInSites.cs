// Stand-in for the platform's server, continued: the CMS sites (the seed's Sites: sites, page
// templates, pages by site path with their content areas, attached files, comments and assignments, and the site style sheets).
using System;
using System.Linq;
using System.Xml.Linq;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.ServiceLayer.Services.CMS.Editing;
using DecisionsFramework.ServiceLayer.Services.CMS.Snippet;
using DecisionsFramework.ServiceLayer.Services.CMS.Templates;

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

        /// <summary>The page as viewed: its content areas in order.</summary>
        internal static string PageContent(string pageId) { return string.Concat(FindPage(pageId).Elements("Area").OrderBy(a => (int)a.Attribute("n")).Select(a => a.Value)); }

        internal static PageTemplate[] Templates()
        {
            return Seed.Element("Sites").Elements("Template").Select(t => new PageTemplate { PageTemplateId = (string)t.Attribute("id"), EntityName = (string)t.Attribute("name") }).ToArray();
        }

        internal static PageEditContext EditContext(string pageId)
        {
            var page = FindPage(pageId);
            string path = (string)page.Attribute("path");
            var site = Seed.Element("Sites").Elements("Site").First(s => path.StartsWith((string)s.Attribute("path") + "/", StringComparison.OrdinalIgnoreCase));
            var context = new PageEditContext
            {
                PageID = pageId, PageFolderPath = path, SiteRootFolderPath = (string)site.Attribute("path"), SiteFolderID = (string)site.Attribute("id"),
                SubPages = Seed.Element("Sites").Elements("Page").Select(p => (string)p.Attribute("path")).Where(p => p.StartsWith(path + "/") && p.IndexOf('/', path.Length + 1) < 0).Select(p => p.Substring(path.Length + 1)).ToArray()
            };
            foreach (var area in page.Elements("Area"))
                typeof(PageEditContext).GetProperty("ContentArea" + (int)area.Attribute("n")).SetValue(context, new PageTextContent { Value = area.Value, ContentArea = new ContentArea { Type = PageTemplateType.Formatted } }, null);
            return context;
        }

        /// <summary>Adds a page under a page or a site; its first content area is the template's layout filled with the name and description.</summary>
        internal static string CreatePage(string parentId, string name, string description, string templateId)
        {
            var sites = Seed.Element("Sites");
            var parent = sites.Elements().FirstOrDefault(e => (e.Name == "Page" || e.Name == "Site") && (string)e.Attribute("id") == parentId);
            if (parent == null) throw Fault(30050, "No page or site was found with id " + parentId);
            var template = sites.Elements("Template").FirstOrDefault(t => (string)t.Attribute("id") == templateId);
            if (template == null) throw Fault(30051, "No page template was found with id " + templateId);
            string path = (string)parent.Attribute("path") + "/" + name;
            if (PageIdBySitePath(path) != null) throw Fault(30052, "A page already exists at " + path);
            string id = "page-" + Guid.NewGuid().ToString("N");
            lock (sync) sites.Add(new XElement("Page", new XAttribute("id", id), new XAttribute("path", path), new XAttribute("name", name),
                new XElement("Area", new XAttribute("n", 1), string.Format((string)template.Attribute("layout"), name, description))));
            return id;
        }

        internal static SnippetData[] Snippets()
        {
            return Seed.Element("Sites").Elements("Snippet").Select(e => new SnippetData { EntityName = (string)e.Attribute("name"), Data = e.Value }).ToArray();
        }

        internal static SnippetData Snippet(string name)
        {
            var snippet = Snippets().FirstOrDefault(e => string.Equals(e.EntityName, name, StringComparison.OrdinalIgnoreCase));
            if (snippet == null) throw Fault(30053, "No snippet is named " + name);
            return snippet;
        }

        internal static void UpdateSnippet(SnippetData snippet)
        {
            var element = Seed.Element("Sites").Elements("Snippet").FirstOrDefault(e => string.Equals((string)e.Attribute("name"), snippet.EntityName, StringComparison.OrdinalIgnoreCase));
            if (element == null) throw Fault(30053, "No snippet is named " + snippet.EntityName);
            lock (sync) element.Value = snippet.Data ?? "";
        }

        /// <summary>Keeps the content areas the editor sent (the others stay as they are).</summary>
        internal static void PageEditCompleted(string pageId, PageEditCompletedData data)
        {
            var page = FindPage(pageId);
            lock (sync)
                for (int n = 1; n <= 20; n++)
                {
                    var value = (string)typeof(PageEditCompletedData).GetProperty("ContentArea" + n).GetValue(data, null);
                    if (value == null) continue;
                    var area = page.Elements("Area").FirstOrDefault(a => (int)a.Attribute("n") == n);
                    if (area == null) page.Add(new XElement("Area", new XAttribute("n", n), value));
                    else area.Value = value;
                }
        }

        internal static string SitePath(string pageId) { return (string)FindPage(pageId).Attribute("path"); }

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
