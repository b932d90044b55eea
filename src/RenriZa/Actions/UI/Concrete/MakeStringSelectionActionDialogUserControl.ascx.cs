/*
 * Single-choice picker that can appear as a dropdown, a list box or a radio group. SetupDialog
 * builds the items once, preselects the current id on first load and adds them to the one control
 * chosen by the selection type, making it visible. GetIdOfSelection reads from the same control.
 * It relies on the selectionType field, which is set by SetupDialog and not kept across requests,
 * so SetupDialog must run earlier in the same request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DecisionsFramework.ServiceLayer.Actions.Common;

namespace RenriZa.Actions.UI.Concrete
{
    public partial class MakeStringSelectionActionDialogUserControl : Abstract.OkCancelDialogUserControl
    {
        /// <summary>
        /// Remembers which of the three controls holds the items; it defaults to the enum's zero
        /// value until SetupDialog runs.
        /// </summary>
        MakeSelectionType selectionType;
        public void SetupDialog(String title, String label, String processButtonText, MakeSelectionType selectionType, ActionSelectionItem[] choices, String currentSelection)
        {
            this.selectionType = selectionType;
            List<ListItem> items = new List<ListItem>();
            foreach (var choice in choices)
            {
                ListItem newItem = new ListItem(choice.DisplayText, choice.Id);
                // Ordinal string comparison; ids must match exactly, including case.
                if (Page.IsPostBack == false && choice.Id == currentSelection)
                    newItem.Selected = true;
                items.Add(newItem);
            }
            // Only the chosen control is made visible here; the other two keep the visibility set
            // in the markup.
            switch (selectionType)
            {
                case MakeSelectionType.Dropdown:
                    ddSelection.Visible = true;
                    ddSelection.Items.Add(new ListItem("","")); // Add a blank line so we can select the "none" option
                    // After the blank entry, so a dropdown with no preselected id starts on blank.
                    ddSelection.Items.AddRange(items.ToArray());
                    break;
                case MakeSelectionType.ListBox:
                    lbSelection.Visible = true;
                    lbSelection.Items.AddRange(items.ToArray());
                    break;
                case MakeSelectionType.RadioGroup:
                    rbSelection.Visible = true;
                    rbSelection.Items.AddRange(items.ToArray());
                    break;
                // Unknown types throw before any caption is set.
                default:
                    throw new NotSupportedException();
            }
            // Three-argument overload: the OK button shows processButtonText and Cancel keeps
            // "Cancel".
            base.SetupDialog(title, label, processButtonText);
        }
        /// <summary>
        /// For the dropdown, picking the blank entry returns an empty string.
        /// </summary>
        public String GetIdOfSelection()
        {
            switch (selectionType)
            {
                case MakeSelectionType.Dropdown:
                    return ddSelection.SelectedItem.Value;
                case MakeSelectionType.ListBox:
                    return lbSelection.SelectedItem.Value;
                case MakeSelectionType.RadioGroup:
                    return rbSelection.SelectedItem.Value;
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
