using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DecisionsFramework.ServiceLayer.Actions.Common;

namespace RenriZa.Actions.UI.Concrete
{
    public partial class GetTitleAndDescriptionActionDialogUserControl : Abstract.OkCancelDialogUserControl
    {
        
        /// <summary>
        /// The fields are overwritten on every call, including postbacks, so text the user posts
        /// back is replaced by the values passed in.
        /// </summary>
        public void SetupDialog(String title, String strLabel, TitleAndDescription titleAndDescription)
        {
            tbTitle.Text = titleAndDescription.Title;
            tbDescription.Text = titleAndDescription.Description;
            base.SetupDialog(title, strLabel);
        }
        public TitleAndDescription GetTitleAndDescription()
        {
            TitleAndDescription retVal = new TitleAndDescription();
            retVal.Description = tbDescription.Text;
            retVal.Title = tbTitle.Text;
            return retVal;
        }
    }
}
