/*
 * Supplies the description of the page's current item. When no entity is selected it fetches the
 * folder's description, otherwise the entity's, both from the folders repository. Opening and
 * closing html tags are stripped from non-empty results, and null or empty results are returned
 * unchanged.
 */
using System;

using DecisionsFramework.Design.ObjectDesign;

namespace Decisions.IPhoneWebApp.UserControls
{
    public class DetailsUserControl : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected string ItemDescription
        {
            get
            {
                var page = (BasePage) Page;

                string result;
                if (page.CurrentEntity == null)
                    result = RepositoryFactory.GetInstance().FoldersRepository().GetFolderDescription(page.Request.GetCurrentContext(), page.CurrentFolder.FolderID);
                else
                {
                    result = RepositoryFactory.GetInstance().FoldersRepository().GetEntityDescription(page.Request.GetCurrentContext(), page.CurrentEntity);
                }
                if (!string.IsNullOrEmpty(result))
                {
                    return result.Replace("<html>", string.Empty).Replace("</html>", string.Empty);
                }
                return result;
            }
        }
    }
}
