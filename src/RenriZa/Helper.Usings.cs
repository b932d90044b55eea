using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;

using System.Web;
using DecisionsFramework.ServiceLayer.Services.ServiceInformation;
using DecisionsFramework.ServiceLayer.Services.ServiceManagement;
using System.Web.UI.WebControls;
using DecisionsFramework;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using Microsoft.VisualBasic;
using DecisionsFramework.ServiceLayer;
using System.Security.Principal;
using RenriZa.ServerConfiguration;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Utilities;
using DecisionsFramework.ServiceLayer.Utilities;

namespace RenriZa
{
}
