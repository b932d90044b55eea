/*
 * Asks for a decimal in a text box. On first load the current value is shown in en-US format. A
 * server validator accepts the input only if GetAnswer can parse it, and GetAnswer is also what
 * the caller reads after accept.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Globalization;

namespace RenriZa.Actions.UI.Concrete
{
    public partial class GetDecimalActionDialogUserControl : Abstract.OkCancelDialogUserControl
    {
        
        public void SetupDialog(String title, String label, decimal currentAnswer)
        {
            if(!Page.IsPostBack)
                textBox.Text = currentAnswer.ToString("N03", new CultureInfo("en-US"));
            // Reattached every call, since event subscriptions are per request.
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

        public decimal GetAnswer()
        {
            decimal Val;
            // NumberStyles.Any accepts the separators written above, so "1,234.500" reads back as
            // 1234.5. Failure throws, which the validator turns into invalid.
            if (!decimal.TryParse(textBox.Text, System.Globalization.NumberStyles.Any, new CultureInfo("en-Us"), out Val))
                throw new InvalidOperationException("Can't parse int value");
            return Val;
        }
    }
}
