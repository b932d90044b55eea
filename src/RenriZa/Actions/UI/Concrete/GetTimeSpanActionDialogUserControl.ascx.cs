/*
 * Asks for a duration as separate days, hours, minutes and seconds boxes. All four boxes share one
 * server validator handler that accepts only text that int.Parse can read. The current value is
 * split into its components on first load. GetAnswer reads the boxes back and lets the TimeSpan
 * constructor recombine them, so values past their usual range carry over into larger units.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Globalization;

namespace RenriZa.Actions.UI.Concrete
{
    public partial class GetTimeSpanActionDialogUserControl : Abstract.OkCancelDialogUserControl
    {
        public void SetupDialog(String title, String label, TimeSpan currentAnswer)
        {
            // One handler serves all four validators; each passes its own box's text in
            // args.Value.
            ccvalDays.ServerValidate += new ServerValidateEventHandler(ccvalWholeNumber_ServerValidate);
            ccvalHours.ServerValidate += new ServerValidateEventHandler(ccvalWholeNumber_ServerValidate);
            ccvalMinutes.ServerValidate += new ServerValidateEventHandler(ccvalWholeNumber_ServerValidate);
            ccvalSeconds.ServerValidate += new ServerValidateEventHandler(ccvalWholeNumber_ServerValidate);
            // First load only, so posted values survive postbacks.
            if(!Page.IsPostBack)
            {
                // These are components, not totals: 1 day 2:03:04 shows as 1, 2, 3 and 4, and 26
                // hours shows as 1 day and 2 hours.
                tbDays.Text = currentAnswer.Days.ToString();
                tbHours.Text = currentAnswer.Hours.ToString();
                tbMinutes.Text = currentAnswer.Minutes.ToString();
                tbSeconds.Text = currentAnswer.Seconds.ToString();
            }
            base.SetupDialog(title, label);
        }

        /// <summary>
        /// Parses with en-US rules; any exception, including overflow, marks the box invalid.
        /// </summary>
        private void ccvalWholeNumber_ServerValidate(object source, ServerValidateEventArgs args)
        {
            try
            {
                int.Parse(args.Value, new CultureInfo("en-US"));
                args.IsValid = true;
            }
            catch
            {
                args.IsValid = false;
            }
        }

        /// <summary>
        /// A box that fails TryParse contributes 0.
        /// </summary>
        public TimeSpan GetAnswer()
        {
            int days; int.TryParse(tbDays.Text, out days);
            int hours; int.TryParse(tbHours.Text, out hours);
            int minutes; int.TryParse(tbMinutes.Text, out minutes);
            int seconds; int.TryParse(tbSeconds.Text, out seconds);
            // Normalises across units, e.g. 0 days, 30 hours, 90 minutes becomes 1 day 7:30:00.
            return new TimeSpan( days, hours, minutes, seconds );
        }
    }
}
