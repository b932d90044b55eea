/*
 * Lets the user filter the current folder's listing by type name and by whether hidden items are
 * shown. The choice is kept in the page's CurrentFilterDescription. The dropdown is filled from
 * the folder's type list during Init on postbacks and during Load on first requests, where the
 * saved filter is then preselected. Applying the filter replaces the stored description.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using DecisionsFramework.ServiceLayer.Utilities;

namespace Decisions.IPhoneWebApp.UserControls
{
    public class UserFilterWebUserControl : System.Web.UI.UserControl
    {
        private List<string> _typesListInFolder;
        protected DropDownList ddlFilterClassList;
        protected HtmlInputCheckBox cbShowHiddenn;
        protected LinkButton lbApplyFilter;

        protected FilterDescription CurrentFilter
        {
            get { return ((BasePage) Page).CurrentFilterDescription; }
            set { ((BasePage) Page).CurrentFilterDescription = value; }
        }

        protected string ShowHiddenTextState
        {
            get { return CurrentFilter.ShowHidden ? "ON" : "OFF"; }
        }

        protected void Page_Init(object sender, EventArgs e)
        {
            // Refilling the items during Init on postbacks lets the posted selection be matched
            // against existing items.
            if (IsPostBack) InitTypesList();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack) InitTypesList();

            if (!IsPostBack && CurrentFilter.TypeName.Length > 0)
            {
                // When a folder is known, the saved type is already in the list, because
                // InitTypesList appends it if the folder lacks it.
                ddlFilterClassList.SelectedIndex = ddlFilterClassList.Items.IndexOf(ddlFilterClassList.Items.FindByText(CurrentFilter.TypeName));
                cbShowHiddenn.Checked = CurrentFilter.ShowHidden;
            }
        }

        private void InitTypesList()
        {
            var page = ((BasePage) Page);

            ddlFilterClassList.Items.Clear();
            // With no current folder, the dropdown stays empty.
            if (page.CurrentFolder == null) return;

            _typesListInFolder = RepositoryFactory.GetInstance().FoldersRepository().GetTypesListInFolder(page.Request.GetCurrentContext(), page.CurrentFolder.FolderID);

            foreach (var item in _typesListInFolder)
            {
                ddlFilterClassList.Items.Add(new ListItem(item));
            }

            if (!IsPostBack && CurrentFilter.TypeName.Length > 0 && !_typesListInFolder.Contains(CurrentFilter.TypeName))
            {
                ddlFilterClassList.Items.Add(new ListItem(CurrentFilter.TypeName));
            }
        }

        protected void lbApplyFilter_Click(object sender, EventArgs e)
        {
            // A selection at index 0, or no selection, clears the type filter. Only later entries
            // become the type name.
            var typeName = ddlFilterClassList.SelectedIndex > 0 ? ddlFilterClassList.SelectedItem.Text :  string.Empty;
            CurrentFilter = new FilterDescription(typeName, cbShowHiddenn.Checked);
        }
    }
}
