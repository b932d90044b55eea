/*
 * Offers a list of checkboxes built from the supplied choices. Choices whose ids appear in the
 * current selection are ticked on first load only, and later requests rely on the posted checkbox
 * state. GetSelectedValues returns the ids of the ticked boxes in list order.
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
    public partial class MakeMultiSelectionActionDialogUserControl : Abstract.OkCancelDialogUserControl
    {
        
        public void SetupDialog(String title, String label, MakeMultiSelectionType selectionType, ActionSelectionItem[] choices, String[] currentSelection)
        {
            List<ListItem> items = new List<ListItem>();
            foreach (var choice in choices)
            {
                ListItem newItem = new ListItem(choice.DisplayText, choice.Id);
                // Ticking only on first load keeps the user's posted changes. Contains compares
                // ids by string equality.
                if( Page.IsPostBack == false && currentSelection.Contains(choice.Id) )
                {
                    newItem.Selected = true;
                }
                items.Add(newItem);
            }
            // Items are appended to whatever the list already holds; it is not cleared first.
            cbListSelection.Items.AddRange(items.ToArray());
            // Two-argument base overload, so the buttons read "OK" and "Cancel".
            SetupDialog(title, label);
        }

        /// <summary>
        /// An empty array when nothing is ticked.
        /// </summary>
        public String[] GetSelectedValues()
        {
            List<String> retVal = new List<string>();
            foreach (ListItem item in cbListSelection.Items)
                if (item.Selected) 
                    retVal.Add(item.Value);
            return retVal.ToArray();
        }
    }
}
