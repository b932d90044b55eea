/*
 * Labels the OK/Cancel dialog "Send Email" with an empty description through the two-argument base
 * overload. That overload keeps the default OK and Cancel captions.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DecisionsFramework.Data.DataTypes;

namespace RenriZa.Actions.UI.Concrete
{
    public partial class SendEmailActionDialogUserControl : Abstract.OkCancelDialogUserControl
    {
        public void SetUpDialog(String subject, String to, String body, FileData attachment)
        {
            SetupDialog("Send Email", "");
        }
    }
}
