using DecisionsFramework;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Form;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.ORM;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.ORMapper;
using System.Web;
using System.Xml.Serialization;
using System.Xml.XPath;
using DecisionsFramework.ServiceLayer.DynamicWhereBuilder;
using DecisionsFramework.ServiceLayer.Services.Folder;
using RenriZa.Repositories.Abstract;
using Newtonsoft.Json;

namespace RenriZa.Repositories.Concrete
{
}
