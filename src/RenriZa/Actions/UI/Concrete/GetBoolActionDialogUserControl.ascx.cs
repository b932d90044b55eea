/*
 * OK/Cancel dialog asking a yes/no question through a checkbox. The checkbox is seeded with the
 * current value only on the first load, so posted changes survive.
 */
using System.Web.UI.WebControls;

using RenriZa.Actions.UI.Abstract;

namespace RenriZa.Actions.UI.Concrete
{
    public class GetBoolActionDialogUserControl : OkCancelDialogUserControl
    {
        protected CheckBox cbStatus;

        public void SetupDialog(string title, string label, bool currentStatus)
        {
			if (!Page.IsPostBack)
				cbStatus.Checked = currentStatus;
            SetupDialog(title, label);
        }

        public bool GetAnswer()
        {
            return cbStatus.Checked;
        }
    }
}
