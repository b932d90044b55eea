/*
 * Renders page links for a paged list. The owner sets TotalItems and UrlPrefix before PreRender.
 * CurrentPage is read from the request under a configurable key, and ItemsOnPage persists in view
 * state with a default of 10. PreRender hides the pager when there are fewer items than one page;
 * otherwise it binds up to five sorted page numbers, which markup renders through GetTag, GetUrl
 * and ElipsisAreNeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Decisions.IPhoneWebApp.UserControls
{
    public class PagerWebUserControl : UserControl
    {
        protected Repeater rpPages;

        public int TotalItems { get; set; }

        public  int TotalPages
        {
            get
            {
                // Rounds up, so 25 items at 10 per page give 3 pages.
                return (int) Math.Ceiling((double) TotalItems/ItemsOnPage);
            }
        }

        public int CurrentPage
        {
            get
            {
                // A missing or empty value means page 1. Any other value is parsed as an integer.
                if (string.IsNullOrEmpty(Request[currentPageContextKey])) return 1;
                return int.Parse(Request[currentPageContextKey]);
            }
        }

        public int ItemsOnPage
        {
            get 
            {
                // Reading before any assignment stores the default of 10 in view state.
                if (ViewState["ItemsOnPage"] == null) ItemsOnPage = 10;
                return (int) ViewState["ItemsOnPage"];
            }
            set { ViewState["ItemsOnPage"] = value; }
        }

        public string UrlPrefix { get; set; }

        private string currentPageContextKey = "CurrentPage";
        public string CurrentPageContextKey
        {
            get { return currentPageContextKey; }
            set { currentPageContextKey = value; }
        }

        protected string GetTag(int page)
        {
            return page == CurrentPage ? "div" : "a";
        }

        protected string GetUrl(int page)
        {
            if (page == CurrentPage) return string.Empty;

            // Produces an href attribute ending in &key=page after the prefix, so UrlPrefix is
            // expected to already carry a query string.
            return string.Format("href=\"{0}{1}&{2}={3}\"",
                MyHelpers.GetAppAbsoluteRoot(Request), UrlPrefix.TrimStart('/'),CurrentPageContextKey, page);
        }


        private int _previousPage;

        /// <summary>
        /// Stateful, so it must be called once per bound number in ascending order. It returns true
        /// when the previous number is not directly before this one; after 5 comes 10, for example.
        /// The first call returns false because _previousPage starts at 0.
        /// </summary>
        protected bool ElipsisAreNeeded(int page)
        {
            var needed =  _previousPage > 0 && page != _previousPage + 1;
            _previousPage = page;
            return needed;
        }

        protected void Page_PreRender(object sender, EventArgs e)
        {
            if (TotalItems < ItemsOnPage)
            {
                Visible = false;
            }
            else
            {
                var numbers = new List<int>();

                if (!numbers.Contains(TotalPages)) numbers.Add(TotalPages);

                if (!numbers.Contains(CurrentPage)) numbers.Add(CurrentPage);

                // The window starts at CurrentPage-1, or at TotalPages-4 near the end. With 10
                // pages and current page 3, the list starts as 10, 3, adds 2, 4 and 5, stops at
                // five entries, and binds sorted as 2, 3, 4, 5, 10. The i > 0 check skips a zero
                // or negative start.
                int startPosition = CurrentPage > TotalPages - 4 ? TotalPages - 4 : CurrentPage - 1;

                for (int i = startPosition; i < TotalPages; i++)
                {
                    if (numbers.Count == 5)
                    {
                        break;
                    }

                    if (i > 0 && !numbers.Contains(i))
                        numbers.Add(i);
                }

                rpPages.DataSource = numbers.OrderBy(l => l);
                rpPages.DataBind();
            }
        
        }
    }
}
