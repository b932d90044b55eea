// Stand-in for the platform's server, continued: the flow and rule engine (a host, not rebuilt), the
// custom-form steps of running flows, the REST service methods and the OAuth callback. A flow or rule
// is an Element of the seed data with typed inputs and outputs; running it sets the inputs it was
// given and computes each output's expression over them (System.Data column expressions). A REST
// method "<Service>/<Method>" is the method of the same name on this library's <Service>Client.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Script.Serialization;
using System.Xml.Linq;
using System.Xml.Serialization;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Flow.Service.Execution;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.ServiceInformation;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework
{
    public static partial class StandInServer
    {
        private static readonly Dictionary<string, string> oauthCodes = new Dictionary<string, string>();

        private static IEnumerable<XElement> Elements { get { return Seed.Element("Elements").Elements("Element"); } }

        /// <summary>An element's types: its "type" names one or more, separated by spaces.</summary>
        private static ElementType[] TypesOf(XElement element) { return ((string)element.Attribute("type")).Split(' ').Select(t => (ElementType)Enum.Parse(typeof(ElementType), t)).ToArray(); }

        private static bool NameIs(XElement element, string name) { return string.Equals((string)element.Attribute("name"), name, StringComparison.OrdinalIgnoreCase); }

        /// <summary>The folder at the path ("Parent/Child"), or null.</summary>
        internal static Folder GetFolderByPath(string path)
        {
            var folder = FolderElements.FirstOrDefault(f => string.Equals(FolderPath(f), (path ?? "").Trim('/'), StringComparison.OrdinalIgnoreCase));
            return folder == null ? null : ToFolder(folder);
        }

        internal static ElementRegistration[] FindElements(string folderId, string name)
        {
            return Elements.Where(e => (string)e.Attribute("folder") == folderId && NameIs(e, name))
                .Select(e => new ElementRegistration { ComponentRegistrationId = (string)e.Attribute("id"), EntityName = (string)e.Attribute("name"), ElementAttribute = TypesOf(e) }).ToArray();
        }

        private static XElement FindElement(string id, ElementType? type)
        {
            var element = Elements.FirstOrDefault(e => (string)e.Attribute("id") == id && (type == null || TypesOf(e).Contains(type.Value)));
            if (element == null) throw Fault(30020, string.Format("No {0} was found with id {1}", type == null ? "flow or rule" : type.ToString(), id));
            return element;
        }

        internal static DataDescription[] InputsOf(string id, ElementType type)
        {
            return FindElement(id, type).Elements("Input")
                .Select(i => new DataDescription { Name = (string)i.Attribute("name"), Type = new DecisionsNativeType(Type.GetType((string)i.Attribute("type"))) }).ToArray();
        }

        internal static string FlowIdByAlias(string alias)
        {
            var flow = Elements.FirstOrDefault(e => TypesOf(e).Contains(ElementType.Flow) && string.Equals((string)e.Attribute("alias"), alias, StringComparison.OrdinalIgnoreCase));
            if (flow == null) throw Fault(30021, "No flow has the alias " + alias);
            return (string)flow.Attribute("id");
        }

        internal static string FlowIdByPath(string folderName, string flowName)
        {
            var folder = GetFolderByPath(folderName);
            var flow = folder == null ? null : FindElements(folder.FolderID, flowName).FirstOrDefault(r => r.ElementAttribute.Contains(ElementType.Flow));
            if (flow == null) throw Fault(30020, string.Format("No flow was found at {0}/{1}", folderName, flowName));
            return flow.ComponentRegistrationId;
        }

        /// <summary>The id of the element at "folder/name", or null.</summary>
        internal static string ElementIdByPath(string fullPath)
        {
            int slash = (fullPath ?? "").LastIndexOf('/');
            var folder = slash < 0 ? null : GetFolderByPath(fullPath.Substring(0, slash));
            var element = folder == null ? null : FindElements(folder.FolderID, fullPath.Substring(slash + 1)).FirstOrDefault();
            return element == null ? null : element.ComponentRegistrationId;
        }

        /// <summary>The element types of the element with the id, or null when there is none.</summary>
        internal static ElementType[] ElementTypesOf(string id)
        {
            var element = Elements.FirstOrDefault(e => (string)e.Attribute("id") == id);
            return element == null ? null : TypesOf(element);
        }

        internal static bool ElementExists(string id) { return Elements.Any(e => (string)e.Attribute("id") == id); }

        /// <summary>Registers a new element (no inputs or outputs yet) in the folder; a missing id gets a new one.</summary>
        internal static string CreateElement(string folderId, string name, ElementType type, string id)
        {
            if (!Seed.Element("Folders").Elements("Folder").Any(f => (string)f.Attribute("id") == folderId)) throw Fault(30005, "No folder was found with id " + folderId);
            id = string.IsNullOrEmpty(id) ? Guid.NewGuid().ToString() : id;
            lock (sync) Seed.Element("Elements").Add(new XElement("Element", new XAttribute("id", id), new XAttribute("type", type), new XAttribute("folder", folderId), new XAttribute("name", name)));
            return id;
        }

        /// <summary>Runs the flow or rule: inputs named like the given values take them, the outputs are computed.</summary>
        internal static DataPair[] Run(string id, ElementType? type, IEnumerable<DataPair> values)
        {
            var element = FindElement(id, type);
            var table = new DataTable();
            foreach (var input in element.Elements("Input"))
                table.Columns.Add((string)input.Attribute("name"), Type.GetType((string)input.Attribute("type")));
            var row = table.NewRow();
            foreach (var value in values.Where(v => v.OutputValue != null))
            {
                DataColumn column = table.Columns.Cast<DataColumn>().FirstOrDefault(c => string.Equals(c.ColumnName, value.Name, StringComparison.OrdinalIgnoreCase));
                if (column != null) row[column] = Convert.ChangeType(value.OutputValue, column.DataType, CultureInfo.InvariantCulture);
            }
            table.Rows.Add(row);
            var outputs = element.Elements("Output").ToArray();
            foreach (var output in outputs)
                table.Columns.Add((string)output.Attribute("name"), Type.GetType((string)output.Attribute("type")), (string)output.Attribute("expression"));
            return outputs.Select(o => new DataPair((string)o.Attribute("name"), row[(string)o.Attribute("name")] is DBNull ? null : row[(string)o.Attribute("name")])).ToArray();
        }

        /// <summary>Starts a flow with a web request: its inputs take the query pairs and the request's own values (PayloadData, RawUrl ...).</summary>
        internal static FlowExecutionStateInstruction StartFlowWithPostData(string flowId, HttpPostData data)
        {
            var values = (data.QueryString ?? new DataPair[0]).Concat(typeof(HttpPostData).GetProperties().Select(p => new DataPair(p.Name, p.GetValue(data, null))));
            return new FlowCompletedInstruction { ResultData = Run(flowId, ElementType.Flow, values) };
        }

        /// <summary>Completes a form step of a running flow (the seed's FormFlows) with the outcome's instruction.</summary>
        internal static FlowExecutionStateInstruction CompleteStep(AbstractUserContext ctx, string flowTrackingId, string stepTrackingId, string outcomePath, DataPair[] data)
        {
            ResolveAccountId(ctx);
            var step = Seed.Element("FormFlows").Elements("FormFlow").Where(f => (string)f.Attribute("trackingId") == flowTrackingId)
                .Elements("Step").FirstOrDefault(s => (string)s.Attribute("trackingId") == stepTrackingId);
            if (step == null) throw Fault(30022, string.Format("No form step {0} is waiting in flow {1}", stepTrackingId, flowTrackingId));
            var outcome = step.Elements("Outcome").FirstOrDefault(o => (string)o.Attribute("path") == outcomePath);
            if (outcome == null) throw Fault(30023, "The form step has no outcome " + outcomePath);
            if (outcome.Attribute("nextStep") != null) return new NextFormInSessionInstruction { FlowTrackingId = flowTrackingId, StepTrackingId = (string)outcome.Attribute("nextStep") };
            if (outcome.Attribute("handlerUrl") != null) return new CustomFormInstruction { HandlerUrl = (string)outcome.Attribute("handlerUrl") };
            if (outcome.Attribute("closeUrl") != null) return new CloseFormSessionInstruction { Url = (string)outcome.Attribute("closeUrl") };
            if (outcome.Attribute("error") != null) return new ExceptionResultInstruction { ExceptionMessage = (string)outcome.Attribute("error") };
            if (outcome.Attribute("flow") != null) return new FlowCompletedInstruction { ResultData = Run((string)outcome.Attribute("flow"), ElementType.Flow, data) };
            return new EndFormInstruction();
        }

        private static MethodInfo ServiceMethod(string serviceName, string methodName)
        {
            Type client = typeof(StandInServer).Assembly.GetTypes().FirstOrDefault(t => t.Name.EndsWith("ServiceClient") && t.Name == serviceName + "Client");
            MethodInfo method = client == null ? null : client.GetMethod(methodName);
            if (method == null) throw Fault(30024, string.Format("No service method {0}/{1} was found", serviceName, methodName));
            return method;
        }

        internal static ServiceMethodInfo GetMethodInfo(string serviceName, string methodName)
        {
            return new ServiceMethodInfo
            {
                MethodParameters = ServiceMethod(serviceName, methodName).GetParameters().Select(p => new MethodParameterInfo
                { Name = p.Name, TypeInfo = new TypeInfoData { NodeInfo = new TypeNodeInfo { FullTypeName = p.ParameterType.FullName } } }).ToArray()
            };
        }

        /// <summary>Calls the method: a user-context parameter takes the caller's context, the others the query's or the body's value of the same name (an object from a JSON body).</summary>
        internal static string ExecuteServiceMethod(AbstractUserContext ctx, string outputType, string serviceName, string methodName, string inputRaw, DataPair[] queryData)
        {
            MethodInfo method = ServiceMethod(serviceName, methodName);
            var values = queryData.ToDictionary(p => p.Name, p => p.OutputValue, StringComparer.OrdinalIgnoreCase);
            string body = (inputRaw ?? "").Trim();
            if (body.StartsWith("{"))
                foreach (var pair in new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(HttpUtility.HtmlDecode(body))) values[pair.Key] = pair.Value;
            else if (body.StartsWith("<"))
                foreach (var element in XElement.Parse(body).Elements()) values[element.Name.LocalName] = element.Value;
            object[] args = method.GetParameters().Select(p => typeof(AbstractUserContext).IsAssignableFrom(p.ParameterType) ? ctx
                : !values.ContainsKey(p.Name) ? null
                : values[p.Name] is IDictionary<string, object> ? new JavaScriptSerializer().ConvertToType(values[p.Name], p.ParameterType)
                : Convert.ChangeType(values[p.Name], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            object result;
            try { result = method.Invoke(Activator.CreateInstance(method.DeclaringType), args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
            if (string.Equals(outputType, "json", StringComparison.OrdinalIgnoreCase)) return new JavaScriptSerializer().Serialize(result);
            if (!string.Equals(outputType, "xml", StringComparison.OrdinalIgnoreCase) || result == null) return Convert.ToString(result, CultureInfo.InvariantCulture);
            var writer = new StringWriter();
            new XmlSerializer(result.GetType()).Serialize(writer, result);
            return writer.ToString();
        }

        /// <summary>Keeps the authorization code an OAuth provider sent back to the callback URL (by its state).</summary>
        internal static void ProcessTokenResponse(string url)
        {
            var query = HttpUtility.ParseQueryString(new Uri(url).Query);
            if (query["error"] != null || string.IsNullOrEmpty(query["code"]))
                throw Fault(30025, "The OAuth provider sent no authorization code: " + (query["error"] ?? "no code"));
            lock (sync) oauthCodes[query["state"] ?? ""] = query["code"];
        }
    }
}
