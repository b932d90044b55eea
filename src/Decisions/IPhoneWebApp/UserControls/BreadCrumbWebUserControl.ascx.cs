/*
 * Builds the breadcrumb trail for the page's current path. Page_Load first computes one folder
 * link per segment of the full path. It then binds a possibly shortened copy of the path to the
 * repeater and records that copy's segment count. PreviousFolderUrl supplies the link one level
 * up.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Decisions.IPhoneWebApp.UserControls
{
    public class BreadCrumbWebUserControl : UserControl
    {
        protected string[] _links;
        protected Repeater rpParentFolders;

        protected void Page_Load(object sender, EventArgs e)
        {
            InitLinks();
            BindBreadCrumbsList();
        }

        private void InitLinks()
        {
            var currentPath = ((BasePage)Page).CurrentPath;
            var paths = currentPath.Split('/');
            _links = new string[paths.Length];

            for (int i = 0 ; i < paths.Length; i++)
            {
                var link = string.Empty;
                // Each link is the URL-encoded prefix of segments 0 through i. For the path A/B C
                // this yields foldersPath=A and foldersPath=A/B+C.
                for (var j = 0; j <= i; j++)
                {
                    link = link + Server.UrlEncode(paths[j]) + "/";
                }
                _links[i] = string.Format("{0}IPhone/Folder.aspx?foldersPath={1}", MyHelpers.GetAppAbsoluteRoot(Request), link.TrimEnd('/'));
            }
        }

        private void BindBreadCrumbsList()
        {
            var currentPath = ((BasePage)Page).CurrentPath;
            // Shortens the path until it is at most 42 characters. Each pass truncates the first
            // segment longer than 13 characters to its first 10 characters plus "...", which
            // leaves it 13 long so it is not cut again. Only when no segment is that long does the
            // pass drop the leftmost segment. The aggregate rejoins the segments with "/", adding
            // no separator while the accumulated text is still empty.
            while (currentPath.Length > 42)
            {
                string[] paths = currentPath.Split('/');
                bool shortened = false;
                for (int i = 0; i < paths.Length; i++)
                {
                    string currentValue = paths[i];
                    if (currentValue.Length > 13)
                    {
                        paths[i] = currentValue.Substring(0, 10) + "...";
                        shortened = true;
                        break;
                    }
                }
                if (!shortened)
                    paths = paths.Skip(1).ToList().ToArray();
                currentPath = paths.Aggregate((current, next) => current.Length == 0 ? next : current + "/" + next);
            }

            var pathsArray = currentPath.Split('/');
            BreadCrumbsCount = pathsArray.Length;
            rpParentFolders.DataSource = pathsArray;
            rpParentFolders.DataBind();
        }

        protected string PreviousFolderUrl
        {
            get
            {
                var page = (BasePage) Page;

                // On an entity page, the folder holding the entity is the level above, so the
                // current folder path itself is used.
                if (page.CurrentEntity != null)
                    return string.Format("{0}IPhone/Folder.aspx?foldersPath={1}", MyHelpers.GetAppAbsoluteRoot(page.Request),
                        page.CurrentPathForUrl);

                var path = page.CurrentPathForUrl;

                // Cuts off the last segment, so A/B/C gives A/B. A single-segment path goes to
                // Browse.
                var pos = path.LastIndexOf("/", StringComparison.Ordinal);
                if (pos == -1) path = "Browse";
                else
                {
                    path = path.Substring(0, pos);
                }

                return string.Format("{0}IPhone/Folder.aspx?foldersPath={1}", MyHelpers.GetAppAbsoluteRoot(page.Request),
            path);
            }
        }

        /// <summary>
        /// Set during Page_Load, so markup sees the segment count of the shortened trail.
        /// </summary>
        protected int BreadCrumbsCount = 0;
    }
}
