/*
 * Dialog for editing a list of strings: it seeds a hidden field from the current list and reads
 * the edited list back from that field.
 */
using System;
using System.Web.UI.WebControls;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Actions.System;
using DecisionsFramework.ServiceLayer.Utilities;
using RenriZa.Actions.UI.Abstract;

namespace RenriZa.Actions.UI.Concrete
{
	public class EditListActionDialogUserControl : OkCancelDialogUserControl
	{
	    protected System.Web.UI.WebControls.ListBox lbItems;
	    protected System.Web.UI.WebControls.HiddenField hiddenItems;

	    public void SetupDialog(string title, string label, string[] currentList)
	    {
            // Seeds the field only on the first load, so a postback keeps the client's edits. For
            // example, ["a","b"] becomes {"items":["a","b"]}, and an empty list gives
            // {"items":[""]}.
            if (!Page.IsPostBack)
                hiddenItems.Value = "{\"items\":[\"" + string.Join("\",\"", currentList) + "\"]}";
            SetupDialog(title, label);
		}
        
        public string[] GetList()
        {
            // Splits the hidden value on commas and drops empty pieces, so "a,,b" yields two
            // items.
            return hiddenItems.Value.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries);
        }
	}
}
