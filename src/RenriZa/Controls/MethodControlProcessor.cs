using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Services.ServiceManagement;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.Folder;

using System.ServiceModel;

namespace RenriZa.Controls
{
}
