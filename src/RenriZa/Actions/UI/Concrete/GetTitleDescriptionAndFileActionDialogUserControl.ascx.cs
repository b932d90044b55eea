/*
 * Asks for a title, a description and an uploaded file. SetupDialog fills the two text boxes and
 * the base title. GetTitleDescriptionAndFile packs the typed text and the upload control's file
 * name and bytes into one result.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.Data.DataTypes;

namespace RenriZa.Actions.UI.Concrete
{
    public partial class GetTitleDescriptionAndFileActionDialogUserControl : Abstract.OkCancelDialogUserControl
    {
        /// <summary>
        /// The text boxes are set on every call with no IsPostBack check, unlike the other value
        /// dialogs.
        /// </summary>
        public void SetupDialog(String title, String strLabel, TitleAndDescription titleAndDescription)
        {
            tbTitle.Text = titleAndDescription.Title;
            tbDescription.Text = titleAndDescription.Description;
            base.SetupDialog(title, strLabel);
        }

        /// <summary>
        /// A FileData object is built whether or not a file was posted, from FileName and FileBytes
        /// as the upload control reports them.
        /// </summary>
        public TitleDescriptionAndFile GetTitleDescriptionAndFile()
        {
            return new TitleDescriptionAndFile()
            {
                Description = tbDescription.Text,
                Title = tbTitle.Text,
                File = new DecisionsFramework.Data.DataTypes.FileData()
                {
                    FileName = fuUpload.FileName,
                    Contents = fuUpload.FileBytes
                }
            };
        }
    }
}
