/*
 * Search box whose button redirects to the search page, passing the typed text URL-encoded in the
 * searchStr query parameter.
 */
using System;
using System.Web.UI.WebControls;

namespace Decisions.IPhoneWebApp.UserControls
{
    public class SearchBarWebUserControl : System.Web.UI.UserControl
    {
        protected TextBox tbSearch;
        protected Button btnSearch;

        public SearchBarControlStyle ControlStyle { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void btnSearch_Click(object sender, EventArgs e)
        {
            Response.Redirect(string.Format("~/IPhone/Search.aspx?searchStr={0}", Server.UrlEncode(tbSearch.Text)));
        }
    }
}
