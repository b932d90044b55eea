/*
 * Simple and advanced search over folder content. Both buttons redirect back to this page with the
 * criteria in the query string. A first, non-postback request copies those values into the form,
 * validates them and runs the advanced search for the pager's page, so results and paging links
 * are plain GET URLs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DecisionsFramework.Utilities;

namespace Decisions.IPhoneWebApp
{
	public partial class Search : BasePage
	{
		protected void Page_Init(object sender, EventArgs e)
		{
			// The type list is rebuilt on every request, before posted values are applied, so the
			// chosen type can be matched.
			InitAdvancedPage();
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			if (IsPostBack) return;

			// A simple search sends only searchStr, so both boxes get it and the advanced search
			// below runs with no other criteria.
			tbSearchText.Text = tbAdvancedSearchText.Text = Request["searchStr"];

			ddTypesList.SelectedValue = Server.UrlDecode(Request["type"]);

			tbCreatedBy.Text = Request["createdBy"];
			// The literal Empty, in any letter case, stands for a blank criterion.
			if (tbCreatedBy.Text.Equals("Empty", StringComparison.InvariantCultureIgnoreCase))
				tbCreatedBy.Text = string.Empty;

			tbModifiedBy.Text = Request["modifiedBy"];
			if (tbModifiedBy.Text.Equals("Empty", StringComparison.InvariantCultureIgnoreCase))
				tbModifiedBy.Text = string.Empty;

			tbCreatedInNumber.Text = Server.UrlDecode(Request["createdIn"]);
			if (tbCreatedInNumber.Text.Equals("Empty", StringComparison.InvariantCultureIgnoreCase))
				tbCreatedInNumber.Text = string.Empty;

			if (!string.IsNullOrEmpty(Request["createdInUnit"]))
				ddCreatedInUnit.Items.FindByValue(Server.UrlDecode(Request["createdInUnit"])).Selected = true;

			tbModifiedInNumber.Text = Server.UrlDecode(Request["modifiedIn"]);
			if (tbModifiedInNumber.Text.Equals("Empty", StringComparison.InvariantCultureIgnoreCase))
				tbModifiedInNumber.Text = string.Empty;

			if (!string.IsNullOrEmpty(Request["modifiedInUnit"]))
				ddModifiedInUnit.Items.FindByValue(Server.UrlDecode(Request["modifiedInUnit"])).Selected = true;      

			// IsValid throws on this non-postback request unless Validate runs first; the search
			// stops when any validator fails or the text is empty.
			Validate();

      if (!IsValid)
        return;
			int totalItemsCount;

			string textToFind = tbAdvancedSearchText.Text;
			if (String.IsNullOrEmpty(textToFind)) return; //nothing to find

			string createdBy = tbCreatedBy.Text.Trim();
			string modifiedBy = tbModifiedBy.Text.Trim();
			DateTime? createdDate = CalculateDateValue(tbCreatedInNumber.Text, ddCreatedInUnit.SelectedValue);
			DateTime? modifiedDate = CalculateDateValue(tbModifiedInNumber.Text, ddModifiedInUnit.SelectedValue);

			var items = RepositoryFactory.GetInstance().FoldersRepository().DoAdvancedSearch(Request.GetCurrentContext(), textToFind, ddTypesList.SelectedItem.Value,
																															 createdBy, modifiedBy, createdDate, modifiedDate,
																															 out totalItemsCount, pager.CurrentPage, pager.ItemsOnPage);
			pager.TotalItems = totalItemsCount;
      // Paging links reuse the full criteria URL, so each page runs the same search again.
      pager.UrlPrefix = SearchUrlString;
			rpItems.DataSource = items;
			rpItems.DataBind();
		}

		protected void bSearchClick_Click(object sender, EventArgs e)
		{
			Response.Redirect(string.Format("~/IPhone/Search.aspx?searchStr={0}", Server.UrlEncode(tbSearchText.Text)));
		}
		protected void bAdvancedSearchClick_Click(object sender, EventArgs e)
		{
      if (!IsValid)
        return;

			// The criteria URL starts with /, so the ~ prefix makes it app-relative.
			Response.Redirect("~" + SearchUrlString);
		}

		private void InitAdvancedPage()
		{
			string[] allTypes = RepositoryFactory.GetInstance().FoldersRepository().GetAllTypesNames(Request.GetCurrentContext());


			List<ListItem> shortTypes = new List<ListItem>();
			foreach (string s in allTypes)
			{
				// Example: type A.B.Customer is shown as Customer, with the full name as its
				// value.
				shortTypes.Add(new ListItem(s.Split(new[] { '.' }).LastOrDefault(), s));
			}

			ddTypesList.Items.Clear();
			// The blank first entry, whose value is empty, means no type filter.
			ddTypesList.Items.Add(string.Empty);
			ddTypesList.Items.AddRange(shortTypes.OrderBy(s => s.Text).ToArray());
		}

		protected string GetBackPath()
		{
			// When no folder is remembered in session, the back link goes to the folders list.
			if (Session["CurrentPath"] == null)
				return string.Format("{0}IPhone/Folders.aspx", MyHelpers.GetAppAbsoluteRoot(Request));
			return string.Format("{0}IPhone/Folder.aspx?foldersPath={1}", MyHelpers.GetAppAbsoluteRoot(Request), CurrentPathForUrl);
		}

		private string SearchUrlString
		{
			get
			{
				string res = string.Format("/IPhone/Search.aspx?searchStr={0}&type={1}&createdBy={2}&modifiedBy={3}&createdIn={4}&createdInUnit={5}&modifiedIn={6}&modifiedInUnit={7}",
								Server.UrlEncode(tbAdvancedSearchText.Text),
								Server.UrlEncode(ddTypesList.SelectedValue),
								Server.UrlEncode(tbCreatedBy.Text),
								Server.UrlEncode(tbModifiedBy.Text),
								Server.UrlEncode(tbCreatedInNumber.Text),
								Server.UrlEncode(ddCreatedInUnit.SelectedValue),
								Server.UrlEncode(tbModifiedInNumber.Text),
								Server.UrlEncode(ddModifiedInUnit.SelectedValue));

				res = res.Replace("//", "/Empty/");
				return res;
			}
		}

    /// <summary>
    /// Turns a count and a unit into a point that far before DateUtilities.Now(); for example, 3
    /// and Months give three months ago. Text that is not an integer, blank included, gives null,
    /// meaning no date criterion, and an unknown unit returns the current time unchanged.
    /// </summary>
    private DateTime? CalculateDateValue(string text, string selectedValue) {
      DateTime? res = null;
      int value;
      if (int.TryParse(text, out value)) {
				value *= -1;
        res = DateUtilities.Now();
        switch (selectedValue) {
          case "Days":
            res = res.Value.AddDays(value);
            break;
          case "Months":
            res = res.Value.AddMonths(value);
            break;
          case "Years":
            res = res.Value.AddYears(value);
            break;
        }
      }

      return res;
    }
  }
}
