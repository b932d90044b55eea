using System.Web.UI.HtmlControls;

namespace Decisions.Web
{
    public partial class Default
    {
        protected HtmlForm form1;

        protected HtmlGenericControl enableGPUAcceleration;
    }
}
