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
        /// The fields are set on every call, including postbacks; the host pages call this in
        /// Page_Init, before the posted text is loaded, so the text the user posts back wins.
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
