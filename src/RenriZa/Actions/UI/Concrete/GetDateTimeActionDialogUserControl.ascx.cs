/*
 * Asks for a date through month, day and year dropdowns. SetupDialog fills the year list and
 * preselects the current answer on first load. It also hooks a server validator and sets the base
 * title. Validation and GetAnswer share one parsing path, so an impossible date such as 31
 * February fails validation instead of reaching the accept handler.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Globalization;
using DecisionsFramework.Utilities;

namespace RenriZa.Actions.UI.Concrete
{
    public partial class GetDateTimeActionDialogUserControl : Abstract.OkCancelDialogUserControl
    {
        
        public void SetupDialog(String title, String label, DateTime currentAnswer)
        {
            ddYear.Items.Clear();
            // If the current year is N, the list runs 1900 to N+19, so each year sits at index
            // year minus 1900.
            for (int i = 1900; i < DateUtilities.Now().Year + 20; i++)
                ddYear.Items.Add(new ListItem(i.ToString(), i.ToString()));
            // Only on first load; on postback the posted dropdown choices must win.
            if(!Page.IsPostBack)
            {
                // Maps by position: month 3 selects index 3 and day 17 selects index 17 of the
                // respective lists.
                ddMonth.SelectedIndex = currentAnswer.Month;
                ddDay.SelectedIndex = currentAnswer.Day;
                // For example, 1985 gives index 85, matching the list built above.
                ddYear.SelectedIndex = currentAnswer.Year - 1900;
            }
            // Subscribed on each call because handlers are not kept across requests; SetupDialog
            // must run every request for validation to work.
            ccvalDate.ServerValidate += new ServerValidateEventHandler(ccvalDate_ServerValidate);
            base.SetupDialog(title, label);
        }

        /// <summary>
        /// Valid exactly when GetAnswer parses without throwing.
        /// </summary>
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

        public DateTime GetAnswer()
        {
            // Builds "month/day/year" and parses it as en-US. For example "2/30/2001" throws,
            // which makes the validator report invalid.
            return DateTime.Parse(String.Format("{0}/{1}/{2}", ddMonth.SelectedItem.Value, ddDay.SelectedItem.Value, ddYear.SelectedItem.Value), new CultureInfo("en-US"));
        }
    }
}
