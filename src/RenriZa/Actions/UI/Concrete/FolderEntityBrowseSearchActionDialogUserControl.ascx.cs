/*
 * Dialog that lets the user search for entities through a handler and pick one from a radio list.
 * On a postback, SetupDialog rebinds the list from the handler's results for the posted search
 * text. The search button preselects the first result, and GetPickedEntity returns the chosen
 * entry's Id, or an empty string when none is selected.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using RenriZa.Actions.Handlers.Concrete;
using RenriZa.Actions.UI.Abstract;

using DecisionsFramework.Data.ORMapper;

namespace RenriZa.Actions.UI.Concrete
{
    public class FolderEntityBrowseSearchActionDialogUserControl : OkCancelDialogUserControl
    {
        protected TextBox tbSearch;
        protected Button btnSearch;
        protected RadioButtonList rbListFoundItems;
        protected FolderEntityBrowseSearchHandler _handler;        

        /// <summary>
        /// The handler is stored before BindSearchList runs because that method searches through
        /// it. On the first load nothing is bound, so the list starts empty.
        /// </summary>
        public void SetupDialog(string title, FolderEntityBrowseSearchHandler handler)
        {
            SetupDialog(title, "");
            btnSearch.Click += new EventHandler(btnSearch_Click);
            _handler = handler;
            if (Page.IsPostBack)
                BindSearchList();
        }

        void btnSearch_Click(object sender, EventArgs e)
        {
            // Selects the first listed result when there is one, so a search followed by OK picks
            // it.
            if (rbListFoundItems.Items.Count > 0)
                rbListFoundItems.SelectedIndex = 0;
        }

        public string GetPickedEntity()
        {
            if (rbListFoundItems.SelectedItem == null)
                return string.Empty;

            return rbListFoundItems.SelectedItem.Value;
        }

        private void BindSearchList()
        {
            // The search text is read from the posted form, since the box has not loaded it yet.
            string search = Page.Request[tbSearch.UniqueID] ?? string.Empty;
            EntityHeaderData[] headers = _handler.Search(search);
            for (int i = 0; i < headers.Length; i++)
            {
                // Names longer than 20 characters are cut to 19 and followed by the HTML ellipsis
                // reference. For example, a 25-character name becomes its first 19 characters plus
                // "&#8230".
                headers[i].EntityName = ShortenName(headers[i].EntityName, 20);
            }

            rbListFoundItems.DataTextField = "EntityName";
            rbListFoundItems.DataValueField = "Id";
            rbListFoundItems.DataSource = headers;
            rbListFoundItems.DataBind();
        }

        private string ShortenName(string name, int maxLength)
        {
            if (name.Length > maxLength)
                return name.Substring(0, maxLength - 1) + "&#8230";

            return name;
        }
    }
}
