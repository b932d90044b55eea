/*
 * Code-behind for the master page whose header and body placeholders and single form wrap the
 * content pages; its load handler does nothing.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Decisions.IPhoneWebApp
{
	public partial class Application : System.Web.UI.MasterPage
	{
		protected void Page_Load(object sender, EventArgs e)
		{

		}
	}
}
