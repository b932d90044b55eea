/*
 * Base for dialogs with a single Close button. SetupDialog sets the title, description and button
 * caption, with "Close" as the default caption. A click, wired in Page_Load on every request, goes
 * through the BeforeClose hook before OnClose is raised.
 */
using System;
using System.Web;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI;

namespace RenriZa.Actions.UI.Abstract
{
    public partial class ShowInformationDialogUserControl : System.Web.UI.UserControl
    {

        /// <summary>
        /// Read by the markup for display; assigned only in SetupDialog.
        /// </summary>
        protected string _title;
        protected string _description;

        /// <summary>
        /// Reattached on every load because event subscriptions do not survive postbacks.
        /// </summary>
        protected void Page_Load(object sender, EventArgs args)
        {
            btnClose.Click += new EventHandler(btnClose_Click);
        }


        /// <summary>
        /// Two-argument form keeps the caption "Close".
        /// </summary>
        public void SetupDialog(string title, string label)
        {

            SetupDialog(title, label, "Close");
        }
        public void SetupDialog(string title, string label, string CloseButtonText)
        {
            this._title = title;
            this._description = label;
            btnClose.Text = CloseButtonText;
        }
        public delegate void DialogStateDelegate();

        // Close
        public event DialogStateDelegate OnClose;
        /// <summary>
        /// Raises OnClose once BeforeClose allows it.
        /// </summary>
        private void DoClose()
        {
           
            if (BeforeClose() == false)
                return;

            if (this.OnClose != null)
                this.OnClose();
        }
        /// <summary>
        /// Return false in a subclass to keep the dialog open.
        /// </summary>
        protected virtual bool BeforeClose()
        {
            return true;
        }
        protected void btnClose_Click(object sender, EventArgs e)
        {
            DoClose();
        }


    }
}
