using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace RenriZa
{
    public partial class CannotUsePortal
    {
        protected HtmlForm form1;

        protected Literal litMessage;

        protected Label lblErrorMsg;

        protected Button btn_login_submit;
    }
}
