using System.Web;
using System.Xml.Serialization;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.APIService;

namespace RenriZa.API
{
}
