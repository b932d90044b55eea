/*
 * Base for the OK/Cancel action dialogs. Each subclass fills in its own inputs, then calls a
 * SetupDialog overload to set the title, description and button captions. Clicking OK runs page
 * validation and then the BeforeAccept hook, and only raises OnAccept if both pass. Clicking
 * Cancel skips validation, runs BeforeCancel and then raises OnCancel. Handlers are attached in
 * Page_Load, so a click posted back reaches DoAccept or DoCancel on that request.
 */
using System;
using System.Web;

namespace RenriZa.Actions.UI.Abstract
{
    public partial class OkCancelDialogUserControl : System.Web.UI.UserControl
    {

        /// <summary>
        /// Held for rendering by the markup; set only through SetupDialog.
        /// </summary>
        protected string _title;
        protected string _description;

        /// <summary>
        /// ASP.NET does not keep event subscriptions across requests, so the click handlers are
        /// reattached on every load, postbacks included.
        /// </summary>
        protected void Page_Load(object sender, EventArgs args)
        {
            this.btnOK.Click += new EventHandler(btnOK_Click);
            this.btnCancel.Click += new EventHandler(btnCancel_Click);
        }


        /// <summary>
        /// Defaults both captions, e.g. SetupDialog("Edit", "Name") gives buttons "OK" and
        /// "Cancel".
        /// </summary>
        public void SetupDialog(string title, string label)
        {
            SetupDialog(title, label, "OK", "Cancel");
        }
        public void SetupDialog(string title, string label, string OKButtonText)
        {
            SetupDialog(title, label, OKButtonText, "Cancel");
        }
        /// <summary>
        /// Every overload ends here; subclasses call it after preparing their own controls.
        /// </summary>
        public void SetupDialog(string title, string label, string OKButtonText, string CancelButtonText)
        {
            this._title = title;
            this._description = label;
            this.btnOK.Text = OKButtonText;
            this.btnCancel.Text = CancelButtonText;

            // For some reason, this control needs to not have causes validation, but other cancels need it.  Go figure!
            btnCancel.CausesValidation = false;
        }
        public delegate void DialogStateDelegate();

        // Accept
        public event DialogStateDelegate OnAccept;
        /// <summary>
        /// Order matters: validators first, then the subclass veto, then subscribers. This way
        /// OnAccept only ever sees input that passed both checks.
        /// </summary>
        private void DoAccept()
        {

            // Validate the page


            if (Page.IsValid == false)
                return;

            // Subclasses return false to keep the dialog open without raising OnAccept.
            if (BeforeAccept() == false)
                return;



            // With no subscriber, accepting does nothing further.
            if (this.OnAccept != null)
                this.OnAccept();
        }
        /// <summary>
        /// Default allows accept; override to add checks beyond the page validators.
        /// </summary>
        protected virtual bool BeforeAccept()
        {
            return true;
        }
        protected void btnOK_Click(object sender, EventArgs e)
        {
            DoAccept();
        }

        // Cancel
        public event DialogStateDelegate OnCancel;
        /// <summary>
        /// Unlike accept, cancel does not consult Page.IsValid, so invalid input never blocks
        /// cancelling.
        /// </summary>
        private void DoCancel()
        {
            if (BeforeCancel() == false)
                return;
            if (this.OnCancel != null)
                this.OnCancel();
        }
        /// <summary>
        /// Default allows cancel; override to veto it.
        /// </summary>
        protected virtual bool BeforeCancel()
        {
            return true;
        }
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            DoCancel();
        }

    }
}
