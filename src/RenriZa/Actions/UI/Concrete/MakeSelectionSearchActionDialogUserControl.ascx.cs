/*
 * Single-choice picker with a text filter. SetupDialog rebuilds the list box from the action's
 * choices on every request and marks the current selection on first load. It also wires the search
 * button and labels the dialog from the action. A search click narrows the list to items whose
 * text contains the search string. GetSelectedValue returns the chosen id, or an empty string if
 * nothing is picked.
 */
using System;
using System.Linq;
using DecisionsFramework.ServiceLayer.Actions.Common;
using System.Collections.Generic;
using DecisionsFramework.ServiceLayer.Utilities;

namespace RenriZa.Actions.UI.Concrete
{
    public partial class MakeSelectionSearchActionDialogUserControl : Abstract.OkCancelDialogUserControl
    {
        public void SetupDialog(AbstractUserContext userContext, MakeSelectionSearchAction action, String entityID)
        {
            // Cleared first so repeated setup does not duplicate entries.
            lbSearchList.Items.Clear();
            foreach (ActionSelectionItem item in action.Choices)
            {
                System.Web.UI.WebControls.ListItem newItem = new System.Web.UI.WebControls.ListItem(item.DisplayText, item.Id);
                // Preselect only on first load; afterwards the posted selection applies.
                if (Page.IsPostBack == false && item.Id.Equals(action.CurrentSelection))
                    newItem.Selected = true;
                lbSearchList.Items.Add(newItem);
            }
            // Subscribed every request; otherwise the postback click would not reach the handler.
            btnSearch.Click += new EventHandler(btnSearch_Click);
            // OK caption comes from the action's ProcessButtonText.
            base.SetupDialog( action.Title, action.Label, action.ProcessButtonText);
        }

        /// <summary>
        /// Case-insensitive substring match on display text. For example "ap" keeps "Apple" and
        /// "Grape", and an empty search keeps every item because IndexOf of an empty string returns
        /// 0.
        /// </summary>
        void btnSearch_Click(object sender, EventArgs e)
        {
            List<System.Web.UI.WebControls.ListItem> newList = new List<System.Web.UI.WebControls.ListItem>();
            foreach (System.Web.UI.WebControls.ListItem item in lbSearchList.Items)
            {
                if (item.Text.IndexOf(tbSearch.Text, StringComparison.InvariantCultureIgnoreCase) != -1)
                    newList.Add(item);
            }
            lbSearchList.Items.Clear();
            lbSearchList.Items.AddRange(newList.ToArray());
        }
        /// <summary>
        /// No selection yields String.Empty, not null.
        /// </summary>
        public String GetSelectedValue()
        {
            if (lbSearchList.SelectedItem == null)
                return String.Empty;
            return lbSearchList.SelectedItem.Value;
        }
    }
}
