/*
 * Puts a message in the label; the base SetupDialog is not called, so the title and captions are
 * not set here.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RenriZa.Actions.UI.Concrete
{
    public partial class SimpleActionDialogUserControl : Abstract.OkCancelDialogUserControl
    {
        public void SetupDialog(String msg)
        {
            lbMsg.Text = msg;
        }
    }
}
