/*
 * Declares a two-member enum and holds no other logic.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RenriZa.Frontend {
    /// <summary>
    /// Snippet has value 0, so an unset Content defaults to Snippet.
    /// </summary>
    public enum Content { Snippet, PagePreview }
}
