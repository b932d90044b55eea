/*
 * Declares the three formats an input can be tagged with: Plain, Xml and Json.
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
/// Has no access modifier, so it is internal to this assembly; the members take the values 0, 1 and
/// 2 in declaration order, so reordering them changes any numeric value already stored or cast.
/// </summary>
enum InputType
{
    Plain,
    Xml,
    Json
}
}
