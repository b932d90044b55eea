/*
 * Lists the five formats a result can be produced in: Xml, Raw, Json, Excel and Csv.
 */
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions.Common;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web;
using System.ServiceModel.Activation;
using DecisionsFramework;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.HPSF;
using System.Xml;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using DecisionsFramework.Design.EmailComposition;
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;
using System.ServiceModel.Description;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.ServiceLayer.Utilities;

namespace RenriZa
{
/// <summary>
/// Internal to this assembly; the values run from 0 to 4 in declaration order, so inserting or
/// reordering members shifts the number behind any persisted or cast value.
/// </summary>
enum OutputType
{
    Xml,
    Raw,
    Json,
    Excel,
    Csv
}
}
