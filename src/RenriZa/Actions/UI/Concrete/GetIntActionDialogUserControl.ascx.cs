/*
 * Asks for an integer in a text box. The current value is shown on first load only. A server
 * validator marks the input valid exactly when GetAnswer can parse it, and GetAnswer throws on
 * text that is not an integer.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Globalization;

namespace RenriZa.Actions.UI.Concrete
{
    public partial class GetIntActionDialogUserControl : Abstract.OkCancelDialogUserControl
    {
        
        public void SetupDialog(String title, String label, int currentAnswer)
        {
            // Only on first load, so a posted-back value is not overwritten.
            if(!Page.IsPostBack)

                textBox.Text = currentAnswer.ToString(new CultureInfo("en-US"));
            // Hooked on every call because subscriptions do not carry over between requests.
            ccvalDate.ServerValidate += new ServerValidateEventHandler(ccvalDate_ServerValidate);
            base.SetupDialog(title, label);
        }
        
        private void ccvalDate_ServerValidate(object source, ServerValidateEventArgs args)
        {
            try
            {
                this.GetAnswer();
                args.IsValid = true;
            }
            catch
            {
                args.IsValid = false;
            }
        }
        public int GetAnswer()
        {
            int Val;
            // With NumberStyles.Any and en-US, "1,000" reads as 1000. Values outside the int range
            // make TryParse fail and trigger the exception.
            if (!int.TryParse(textBox.Text, System.Globalization.NumberStyles.Any, new CultureInfo("en-US"), out Val))
                throw new InvalidOperationException("Can't parse int value");
            return Val;
        }
    }
}
