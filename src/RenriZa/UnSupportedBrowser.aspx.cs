/*
 * Warns about an unsupported browser and lets the user continue. On the first load it works out a
 * return URL from the referring page and stores it in a hidden field. The button click redirects
 * there only if the URL passes a same-host check, and otherwise goes to Default.aspx.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.Portal;
using RenriZa.Code;
using DecisionsFramework.Utilities.Localization;

namespace RenriZa {
    /// <summary>
    /// The page serves as an Unsupported Browser Warning
    /// </summary>
    public partial class UnSupportedBrowser : System.Web.UI.Page {
        protected void Page_Load(object sender, EventArgs e) {
            if (!Page.IsPostBack) {
                // Keep the query strings around from the referring page
                string returnQuery = string.Empty;
                if (Request["params"] != null) {
                    // The referring page's query string arrives URL-encoded in "params"; decoding
                    // it and adding "?" lets it be appended to the return URL as it is.
                    returnQuery = string.Format("?{0}", HttpUtility.UrlDecode(Request["params"]));
                }
                if (Request.UrlReferrer != null) {
                    var browser = Request.Browser;
                    var baseUri = Helper.GetBaseUri();
                    if (Request.UrlReferrer.AbsoluteUri.IndexOf("SLUI", StringComparison.OrdinalIgnoreCase) > -1 ||
                        Request.UrlReferrer.AbsoluteUri.IndexOf("/sl", StringComparison.OrdinalIgnoreCase) > -1) {
                        if ((browser.Browser == "Chrome" && browser.MajorVersion > 44) ||
                            (browser.Browser == "Firefox" && browser.MajorVersion >= 52)) {
                            referalURL.Value = string.Format("{0}/H/{1}", baseUri, returnQuery);
                        }
                    }
                    else if (Request.UrlReferrer.AbsoluteUri.IndexOf("/studio", StringComparison.OrdinalIgnoreCase) > -1) {
                        if ((browser.Browser == "Chrome" && browser.MajorVersion > 44) ||
                            (browser.Browser == "Firefox" && browser.MajorVersion >= 52)) {
                            referalURL.Value = string.Format("{0}/H/{1}", baseUri, returnQuery);
                        }
                    }
                    else {
                        referalURL.Value = Request.UrlReferrer.AbsoluteUri;
                    }
                }
            }
        }

        protected void OnClick(object sender, EventArgs e) {
            // The hidden field's value comes back from the browser on postback, so it is checked
            // again here. It must be set, must not point back to this page, and must resolve to
            // this host.
            if (!string.IsNullOrEmpty(referalURL.Value) && referalURL.Value.IndexOf("UnsupportedBrowser", StringComparison.OrdinalIgnoreCase) < 0 && IsSameHostUrl(referalURL.Value)) {
                Response.Redirect(referalURL.Value);
            }
            else {
                Response.Redirect("~/Default.aspx");
            }
        }

        private bool IsSameHostUrl(string url) {
            Uri target;
            // Relative values resolve against the current URL, so "/x" counts as the same host.
            // Only http and https pass, and the port is not compared.
            if (!Uri.TryCreate(Request.Url, url, out target)) {
                return false;
            }
            if (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps) {
                return false;
            }
            return string.Equals(target.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase);
        }
    }
}
