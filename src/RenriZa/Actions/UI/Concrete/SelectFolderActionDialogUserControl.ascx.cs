/*
 * Shows a folder hierarchy as a dropdown with indentation by depth, and returns the chosen
 * folder's id. SetupDialog walks the tree recursively, parent before children, then sets the title
 * "Select a Folder :" and the OK caption "Select".
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;


namespace RenriZa.Actions.UI.Concrete
{
    public partial class SelectFolderActionDialogUserControl : Abstract.OkCancelDialogUserControl
    {

        public void SetupDialog(List<Repositories.Concrete.FolderWrapper> folderTree)
        {
            // Root folders are level 0 and get just the "|__" marker; nothing already in the list
            // is removed.
            PullTreeToDropdown(folderTree, 0);
            SetupDialog("Select a Folder :", "", "Select");
        }

        private void PullTreeToDropdown(List<Repositories.Concrete.FolderWrapper> folderTree, int level)
        {
            // The prefix is built once per level and shared by all siblings at that depth.
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < level; i++)
            {
                sb.Append("&nbsp;&nbsp;&nbsp;&nbsp;");
            }
            sb.Append("|__");
            foreach (Repositories.Concrete.FolderWrapper folder in folderTree)
            {
                
                // Decoding makes the spaces real characters, so rendering shows indentation rather
                // than the entity text. For example, a level-1 folder "Docs" appears as four
                // spaces, then "|__Docs".
                this.ddFoldersTree.Items.Add(new ListItem(Page.Server.HtmlDecode(sb.ToString() + folder.Folder.FolderName), folder.Folder.FolderID));

                // Recurses one level deeper for each folder that reports subfolders.
                if (folder.HasSubfolders)
                    PullTreeToDropdown(folder.InnerFolders, level + 1);

            }

        }

        /// <summary>
        /// Gives the FolderID value of the selected entry.
        /// </summary>
        public string GetPickedFolder()
        {
            return ddFoldersTree.SelectedItem.Value;


        }
    }
}
