using System.Web.UI.HtmlControls;

namespace Decisions.Web
{
    public partial class DesignerHandler
    {
        protected HtmlHead Head1;

        protected HtmlForm form1;
    }
}
