using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using DecisionsFramework.ServiceLayer.Services.Portal;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer;
using RenriZa.Code;
using System.Web.Security;
using System.Web.Http;
using RenriZa;
using DecisionsFramework;
using RenriZa.ServerConfiguration;

namespace Decisions.Web
{
    public partial class Default : System.Web.UI.Page
    {
    }
}
