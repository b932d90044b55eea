/*
 * Renders one folder node of a tree and recursively builds its children. In PreRender, each inner
 * folder gets a newly loaded instance of this same control added to the child placeholder, so the
 * whole subtree expands from the root wrapper. Path and depth are derived by walking ParentFolder
 * links upward.
 */
using System;
using System.Web.UI.WebControls;

namespace Decisions.IPhoneWebApp.UserControls
{
    public class TreeNodeWebUserControl : System.Web.UI.UserControl
    {
        protected CheckBox cbFavorites;
        protected PlaceHolder phChildNodes;

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        public FolderWrapper FolderWrapper { get; set; }

        protected int CurrentLevel
        {
            get
            {
                int level = 1;
                // The root is level 1 and each parent adds one, so a folder two below the root is
                // level 3.
                return CalculateFolderLevel(FolderWrapper, level);
            }
        }

        protected string NodePath
        {
            get
            {
                return "Folder.aspx?foldersPath=" + GetNodePath(FolderWrapper);
            }
        }

        private string GetNodePath(FolderWrapper wrapper)
        {
            // Builds the path from the root down. Each folder name is URL-encoded separately so
            // that the joining slashes stay literal.
            if (wrapper.ParentFolder != null) return GetNodePath(wrapper.ParentFolder) + "/" + Server.UrlEncode(wrapper.Folder.FolderName);
            return Server.UrlEncode(wrapper.Folder.FolderName);
        }

        private int CalculateFolderLevel(FolderWrapper wrapper,  int level)
        {
            if (wrapper.ParentFolder != null)
                return CalculateFolderLevel(wrapper.ParentFolder, ++level);
            return level;
        }

        protected void Page_PreRender(object sender, EventArgs e)
        {
            cbFavorites.Checked = FolderWrapper.IsFavorite;

            foreach (FolderWrapper innerWrapper in FolderWrapper.InnerFolders)
            {
                var childNode = (TreeNodeWebUserControl)LoadControl("~/IPhone/UserControls/TreeNodeWebUserControl.ascx");
                childNode.FolderWrapper = innerWrapper;
                phChildNodes.Controls.Add(childNode);
            }
        }
    }
}
