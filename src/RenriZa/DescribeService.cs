/*
 * Describes how to call a flow or rule over HTTP. ProcessRequest takes a session id from the POST
 * body or the query string, and it takes the element path from the "symbol" route value. It then
 * finds the element's registration in its folder and asks the flow or rule execution service for
 * the element's input descriptions. OutputResponse writes GET and POST URLs built by GetUrl into a
 * cleared response, followed by XML and JSON sample bodies in which each input becomes a
 * placeholder from GetDefault. RouteData must be set before ProcessRequest runs, because the
 * request path, NewLine and OutputResponse all read "symbol" from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml;
using System.Reflection;
using System.Xml.Serialization;
using System.IO;
using System.Web.Routing;
using System.Text;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Flow.Service.Execution;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.Folder;

namespace RenriZa
{
    /// <summary>
    /// RouteDescribeService creates one handler instance per routed request. All per-request state
    /// lives in RouteData.
    /// </summary>
    public class DescribeService : IHttpHandler
    {
        /// <summary>
        /// Holds the route values for the current request. ProcessRequest, NewLine and
        /// OutputResponse call ToString on its "symbol" entry, which holds an element path such as
        /// "folder 1/flow 1". A route without that value makes them throw.
        /// </summary>
        public RouteData RouteData { get; set; }

        /// <summary>
        /// Provides a new line character based on whether a request is an AJAX request or not.
        /// </summary>
        public string NewLine
        {
            // Yields an empty string when no route data was set. Otherwise it yields a plain line
            // break for AJAX callers and an HTML break tag for browser requests, so the same
            // output reads as text or as a page.
            get
            {
                if (RouteData != null)
                {
                    string symbol = RouteData.Values["symbol"].ToString();
                    return IsAjaxRequest() ? Environment.NewLine : "<br />";
                }
                else
                    return "";
            }
        }

        /// <summary>
        /// Processes the details of a request.
        /// </summary>
        /// <param name="context">An HttpContext object that provides references to the intrinsic server objects.</param>
        public void ProcessRequest(HttpContext context)
        {
            string sessionId = null;
            string symbol = RouteData.Values["symbol"].ToString();
           
            // The POST body is parsed by hand as form-encoded pairs. Pairs are split on '&', each
            // pair on '=' and each value on ','. Empty pieces are dropped, a key with no value is
            // skipped, and only the text between the first and second '=' is kept. Each
            // comma-separated piece is URL-decoded and assigned in turn, so for
            // "sessionId=abc,def" the last piece, "def", wins. Splitting happens before decoding,
            // so an encoded comma such as %2C stays inside the value.
            if (context.Request.RequestType == "POST")
            {
                using (var streamReader = new StreamReader(context.Request.InputStream))
                {
                    string inputData = streamReader.ReadToEnd();
                    string[] keyValues = inputData.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var keyValue in keyValues)
                    {
                        string[] kV = keyValue.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                        if (kV.Length < 2) // case where no value pair available
                        {
                            continue;
                        }
                        string key = kV[0];
                        string value = kV[1];
                        string[] values = value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string val in values)
                        {
                            string decodedValue = context.Server.UrlDecode(val);
                            if (key == "sessionId")
                            {
                                sessionId = decodedValue;
                            }
                        }
                    }
                }               
            }
            // A session id from the body takes priority. The query string is read only when the
            // body gave none or the request was not a POST.
            if (string.IsNullOrEmpty(sessionId))
                sessionId = context.Request.QueryString["sessionId"];

            // Without a session id nothing is looked up, and a short error text is written
            // instead.
            if (string.IsNullOrEmpty(sessionId))
            {
                context.Response.Write("Query params are not valid.");
            }
            else
            {
                // The symbol is split at its last '/', so "folder 1/sub/flow 1" gives folder
                // "folder 1/sub" and element "flow 1". A symbol with no '/' makes Substring(0, -1)
                // throw ArgumentOutOfRangeException.
                string folderName = symbol.Substring(0, symbol.LastIndexOf("/", StringComparison.Ordinal));
                string elementName = symbol.Substring(symbol.LastIndexOf("/", StringComparison.Ordinal) + 1);
                FolderServiceClient folderService = new FolderServiceClient();
                ConfigurationStorageServiceClient configurationService = new ConfigurationStorageServiceClient();
                // Every service call below runs as the user who owns this session id.
                SessionUserContext userContext = new SessionUserContext {SessionValue = sessionId};
                Folder folder = folderService.GetFolderByPath(userContext, folderName);
                // Only the first registration with that name in the folder is used. When none is
                // found, nothing further is written and the response stays empty.
                ElementRegistration[] elementRegistrations = configurationService.FindConfigurationsInFolderByName(userContext, folder.FolderID, elementName);
                ElementRegistration elementRegistration = elementRegistrations.FirstOrDefault();
                if (elementRegistration != null)
                {
                    // The first attribute that is Flow or Rule decides which execution service is
                    // asked. The check below sends any other outcome to the error message.
                    ElementType type = elementRegistration.ElementAttribute.FirstOrDefault(s => s == ElementType.Flow || s == ElementType.Rule);
                    if (type == ElementType.Flow || type == ElementType.Rule)
                    {
                        switch (type)
                        {
                            // Both branches fetch input descriptions by the registration's
                            // component id and pass them to OutputResponse, so flows and rules get
                            // the same help page.
                            case ElementType.Flow:
                                FlowExecutionServiceClient flowService = new FlowExecutionServiceClient();
                                DataDescription[] flowInputs = flowService.GetFlowInputs(userContext, elementRegistration.ComponentRegistrationId);
                                OutputResponse(flowInputs, context.Response);
                                break;
                            case ElementType.Rule:
                                RuleExecutionServiceClient ruleService = new RuleExecutionServiceClient();
                                DataDescription[] ruleInputs = ruleService.GetRuleInputs(userContext, elementRegistration.ComponentRegistrationId);
                                OutputResponse(ruleInputs, context.Response);
                                break;
                        }
                    }
                    else
                    {
                        context.Response.Write("Invalid Elementregistration type.");
                    }
                }
            }
        }

        /// <summary>
        /// True when UrlPathEncode leaves the string unchanged, meaning it holds nothing that path
        /// encoding would escape, such as spaces.
        /// </summary>
        private static bool IsEncoded(string url)
        {
            return HttpUtility.UrlPathEncode(url) == url;
        }

        /// <summary>
        /// Checks whether the current request is an AJAX request.
        /// </summary>
        private bool IsAjaxRequest()
        {
            // The header is compared with case-sensitive ordinal equality, so only the exact value
            // "XMLHttpRequest" counts. It reads HttpContext.Current, so it needs a current
            // request.
            return
                    (HttpContext.Current.Request.Headers["X-Requested-With"] != null &&
                     HttpContext.Current.Request.Headers["X-Requested-With"] == "XMLHttpRequest");
        }

        /// <summary>
        /// Determines whether a specific instance of the DescribeService class is reusable.
        /// </summary>
        /// <returns>This value is always false.</returns>
        public bool IsReusable
        {
            // Returning false keeps ASP.NET from reusing this instance for another request, which
            // would otherwise carry over the RouteData set for an earlier one.
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Produces the placeholder shown for a value of the given type. A value type yields its
        /// zero value via Activator.CreateInstance, so int gives 0 and bool gives False. Every
        /// reference type, string included, yields the literal text "null" rather than a null
        /// reference, so callers can call ToString on the result.
        /// </summary>
        public static object GetDefault(Type type)
        {
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            else
                return "null";
        }

        /// <summary>
        /// Builds a real XmlDocument rooted at an Object element and lets GetElement append one
        /// child per input. It then HTML-encodes the serialized XML and wraps it in a fixed-width
        /// div, so the markup shows as text on the page. With no inputs the result is the encoded
        /// empty Object element.
        /// </summary>
        private string GetXmlString(DataDescription[] tObj)
        {
            StringBuilder strSb = new StringBuilder();
            strSb.Append("<div style='width: 100px;'>");
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Object");
            doc.AppendChild(root);
            foreach (DataDescription dataDescription in tObj)
            {
                GetElement(doc, dataDescription);
            }
            strSb.Append(HttpUtility.HtmlEncode(doc.InnerXml.ToString()));
            strSb.Append("</div>");
            return strSb.ToString();
        }

        /// <summary>
        /// Appends one child of the document element per input, in one of three shapes. A scalar
        /// primitive or string becomes an element holding its placeholder. A list of them becomes
        /// an element wrapping one same-named child that holds the placeholder. Anything else
        /// becomes an element, wrapped in a same-named parent when it is a list, with one child per
        /// public property of the native type. Inputs whose type is not a DecisionsNativeType leave
        /// type null and end up as an empty element. An int named count gives a count element
        /// holding 0.
        /// </summary>
        private static void GetElement(XmlDocument doc, DataDescription dataDescription)
        {
            Type type = null;
            DecisionsType decisionsType = dataDescription.Type;
            if (decisionsType is DecisionsNativeType)
                type = (decisionsType as DecisionsNativeType).ToNativeType();

            if (type != null && ((type.IsPrimitive && !dataDescription.IsList) || (type == typeof(string) && !dataDescription.IsList)))
            {
                XmlElement element = (XmlElement)doc.DocumentElement.AppendChild(doc.CreateElement(dataDescription.Name));
                element.InnerText = GetDefault(type).ToString();
            }
            else if (type != null && ((type.IsPrimitive && dataDescription.IsList) || (type == typeof(string) && dataDescription.IsList)))
            {
                XmlElement element = (XmlElement)doc.DocumentElement.AppendChild(doc.CreateElement(dataDescription.Name));

                XmlElement element1 = (XmlElement)element.AppendChild(doc.CreateElement(dataDescription.Name));
                element1.InnerText = GetDefault(type).ToString();
            }
            else
            {
                XmlElement element2;
                if (dataDescription.IsList)
                {
                    XmlElement element = (XmlElement)doc.DocumentElement.AppendChild(doc.CreateElement(dataDescription.Name));
                    element2 = (XmlElement)element.AppendChild(doc.CreateElement(dataDescription.Name));
                }
                else
                {
                    element2 = (XmlElement)doc.DocumentElement.AppendChild(doc.CreateElement(dataDescription.Name));
                }

                if (type != null)
                {
                    PropertyInfo[] properties = type.GetProperties();
                    foreach (var prop in properties)
                    {
                        XmlElement element1 = (XmlElement)element2.AppendChild(doc.CreateElement(prop.Name));
                        element1.InnerText = GetDefault(prop.PropertyType).ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Writes the same three shapes as GetXmlString but assembles the markup by hand. Each
        /// angle bracket and name is HTML-encoded so the tags print as bold text, while placeholder
        /// values go in normal-weight spans.
        /// </summary>
        private string GetXml(DataDescription[] tObj)
        {
            StringBuilder strSb = new StringBuilder();
            strSb.Append("<div style='width: 100px; font-weight: bold;'>");
            strSb.Append(HttpUtility.HtmlEncode("<Object>"));
            foreach (DataDescription dataDescription in tObj)
            {
                Type type = null;
                DecisionsType decisionsType = dataDescription.Type;
                if (decisionsType is DecisionsNativeType)
                    type = (decisionsType as DecisionsNativeType).ToNativeType();

                if (type != null && ((type.IsPrimitive && !dataDescription.IsList) || (type == typeof(string) && !dataDescription.IsList)))
                {
                    strSb.Append(HttpUtility.HtmlEncode('<'));
                    strSb.Append(HttpUtility.HtmlEncode(dataDescription.Name));
                    strSb.Append(HttpUtility.HtmlEncode('>'));
                    strSb.Append("<span style='font-weight: normal;'>");
                    strSb.Append(HttpUtility.HtmlEncode(GetDefault(type)));
                    strSb.Append("</span>");
                    strSb.Append(HttpUtility.HtmlEncode("</"));
                    strSb.Append(HttpUtility.HtmlEncode(dataDescription.Name));
                    strSb.Append(HttpUtility.HtmlEncode('>'));
                }
                else if (type != null && ((type.IsPrimitive && dataDescription.IsList) || (type == typeof(string) && dataDescription.IsList)))
                {
                    strSb.Append(HttpUtility.HtmlEncode('<'));
                    strSb.Append(HttpUtility.HtmlEncode(dataDescription.Name));
                    strSb.Append(HttpUtility.HtmlEncode('>'));
                    strSb.Append(HttpUtility.HtmlEncode('<'));
                    strSb.Append(HttpUtility.HtmlEncode(dataDescription.Name));
                    strSb.Append(HttpUtility.HtmlEncode('>'));
                    strSb.Append("<span style='font-weight: normal;'>");
                    strSb.Append(HttpUtility.HtmlEncode(GetDefault(type)));
                    strSb.Append("</span>");
                    strSb.Append(HttpUtility.HtmlEncode("</"));
                    strSb.Append(HttpUtility.HtmlEncode(dataDescription.Name));
                    strSb.Append(HttpUtility.HtmlEncode('>'));
                    strSb.Append(HttpUtility.HtmlEncode("</"));
                    strSb.Append(HttpUtility.HtmlEncode(dataDescription.Name));
                    strSb.Append(HttpUtility.HtmlEncode('>'));
                }
                else
                {
                    // For a complex list, the outer and inner elements share the input's name, and
                    // both are closed after the property elements.
                    strSb.Append(HttpUtility.HtmlEncode('<'));
                    strSb.Append(HttpUtility.HtmlEncode(dataDescription.Name));
                    strSb.Append(HttpUtility.HtmlEncode('>'));
                    if (dataDescription.IsList)
                    {
                        strSb.Append(HttpUtility.HtmlEncode('<'));
                        strSb.Append(HttpUtility.HtmlEncode(dataDescription.Name));
                        strSb.Append(HttpUtility.HtmlEncode('>'));
                    }
                    if (type != null)
                    {
                        PropertyInfo[] properties = type.GetProperties();
                        foreach (var prop in properties)
                        {
                            strSb.Append(HttpUtility.HtmlEncode('<'));
                            strSb.Append(HttpUtility.HtmlEncode(prop.Name));
                            strSb.Append(HttpUtility.HtmlEncode('>'));
                            strSb.Append("<span style='font-weight: normal;'>");
                            strSb.Append(HttpUtility.HtmlEncode(GetDefault(prop.PropertyType)));
                            strSb.Append("</span>");
                            strSb.Append(HttpUtility.HtmlEncode("</"));
                            strSb.Append(HttpUtility.HtmlEncode(prop.Name));
                            strSb.Append(HttpUtility.HtmlEncode('>'));
                        }
                    }

                    strSb.Append(HttpUtility.HtmlEncode("</"));
                    strSb.Append(HttpUtility.HtmlEncode(dataDescription.Name));
                    strSb.Append(HttpUtility.HtmlEncode('>'));
                    if (dataDescription.IsList)
                    {
                        strSb.Append(HttpUtility.HtmlEncode("</"));
                        strSb.Append(HttpUtility.HtmlEncode(dataDescription.Name));
                        strSb.Append(HttpUtility.HtmlEncode('>'));
                    }
                }
            }
            strSb.Append(HttpUtility.HtmlEncode("</Object>"));
            strSb.Append("</div>");
            return strSb.ToString();
        }

        /// <summary>
        /// Builds a compact JSON sample with one member per input. A scalar primitive or string
        /// gets its placeholder, and a list of them gets a one-element array. Any other type gets
        /// an object of its public properties, placed inside an array when it is a list.
        /// Placeholders are written unquoted, so a string shows as null and an int as 0. For inputs
        /// count (int) and tags (string list) the result is {"count":0,"tags":[null]}, and with no
        /// inputs it is {}.
        /// </summary>
        private string GetJsonString(DataDescription[] tObj)
        {
            StringBuilder strSb = new StringBuilder();
            strSb.Append("{");
            foreach (DataDescription dataDescription in tObj)
            {
                Type type = null;
                DecisionsType decisionsType = dataDescription.Type;
                if (decisionsType is DecisionsNativeType)
                    type = (decisionsType as DecisionsNativeType).ToNativeType();

                if (type != null && ((type.IsPrimitive && !dataDescription.IsList) || (type == typeof(string) && !dataDescription.IsList)))
                {
                    strSb.Append('"');
                    strSb.Append(dataDescription.Name);
                    strSb.Append('"');
                    strSb.Append(":");
                    strSb.Append(GetDefault(type));
                    strSb.Append(",");
                }
                else if (type != null && ((type.IsPrimitive && dataDescription.IsList) || (type == typeof(string) && dataDescription.IsList)))
                {
                    strSb.Append('"');
                    strSb.Append(dataDescription.Name);
                    strSb.Append('"');
                    strSb.Append(":");
                    strSb.Append("[");
                    strSb.Append(GetDefault(type));
                    strSb.Append("],");
                }
                else
                {
                    strSb.Append('"');
                    strSb.Append(dataDescription.Name);
                    strSb.Append('"');
                    strSb.Append(dataDescription.IsList ? ":[{" : ":{");
                    if (type != null)
                    {
                        PropertyInfo[] properties = type.GetProperties();
                        foreach (var prop in properties)
                        {
                            strSb.Append('"');
                            strSb.Append(prop.Name);
                            strSb.Append('"');
                            strSb.Append(":");
                            strSb.Append(GetDefault(prop.PropertyType));
                            strSb.Append(",");
                        }
                    }
                    // Removes the comma after the last property, if the object had any.
                    int lastComma = strSb.ToString().LastIndexOf(',');
                    // When the object has no properties, the builder ends in '{', so this test
                    // fails and the commas of earlier members are left alone.
                    if (lastComma >= 0 && lastComma == strSb.Length - 1)
                        strSb.Remove(lastComma, 1);

                    strSb.Append(dataDescription.IsList ? "}]," : "},");
                }
            }

            // Every member ends with a comma, so after the loop the last comma in the builder is
            // the trailing one. With no inputs there is no comma, and the result is "{}".
            int lastIndexOfComma = strSb.ToString().LastIndexOf(',');
            if (lastIndexOfComma >= 0)
            {
                strSb.Remove(lastIndexOfComma, 1);
            }
            strSb.Append("}");
            return strSb.ToString();
        }

        /// <summary>
        /// Clears anything already buffered, then writes the help page in this order: a GET URL
        /// carrying each simple input as a query parameter, the bare POST URL, the three POST
        /// parameters, and the XML and JSON samples. A null input array is treated as empty for the
        /// samples, and GetUrl itself skips a null array.
        /// </summary>
        private void OutputResponse(DataDescription[] tObj, HttpResponse response)
        {
            string path = RouteData.Values["symbol"].ToString();
            response.Clear();
            response.Output.Write("<span style='font-weight:bold'>To run via Get:- </span>");
            response.Output.Write(NewLine);
            // The URL is HTML-encoded because it contains '&' and quote characters and is written
            // into page markup.
            response.Output.Write(string.Format("<span style='font-weight:bold'>URL:</span> {0}", HttpUtility.HtmlEncode(GetUrl(path, tObj, false))));
            response.Output.Write(NewLine);

            response.Output.Write("<span style='font-weight:bold'>To run via Post:-</span>");
            response.Output.Write(NewLine);
            // Passing null inputs with isPost true yields the route URL with no query string,
            // since POST callers send the values in the body.
            response.Output.Write(string.Format("<span style='font-weight:bold'>URL:</span> {0}", HttpUtility.HtmlEncode(GetUrl(path, null, true))));
            response.Output.Write(NewLine);
            response.Output.Write("<span style='font-weight:bold'>Parameter(s):-</span>");
            response.Output.Write(NewLine);
            response.Output.Write("<span style='font-weight:bold'>sessionId:</span> User's Valid SessionId");
            response.Output.Write(NewLine);
            response.Output.Write("<span style='font-weight:bold'>outputType:</span> Xml OR Json");
            response.Output.Write(NewLine);
            response.Output.Write("<span style='font-weight:bold'>serviceInput:</span> Serialized wrapped object");
            response.Output.Write(NewLine);
            response.Output.Write("<span style='font-weight:bold'>Xml Serialized:-</span>");
            response.Output.Write(NewLine);
            response.Output.Write(GetXmlString(tObj ?? new DataDescription[0]));
            response.Output.Write("<span style='font-weight:bold'>Json serialized:-</span>");
            response.Output.Write(NewLine);
            response.Output.Write(GetJsonString(tObj ?? new DataDescription[0]));
        }

        /// <summary>
        /// Builds a usage sentence with NewLine inserted at each {0}. Like NewLine, it needs
        /// RouteData to be set, because it reads the symbol first.
        /// </summary>
        private string GetExampleString()
        {
            string symbol = RouteData.Values["symbol"].ToString();

            return
                string.Format(
                    "For example:{0} To call 'flow 1' under 'folder 1' with input data of type 'string' with name 'myInput', {0} we call URL  , " + " we will pass parameters as, {0} fullpath='folder 1/flow 1', sessionId='User's valid sessionId', myInput='run flow' ",
                    NewLine);
        }

        private static string GetUrl(string path, DataDescription[] tObj, bool isPost=false)
        {
            List<Type> paramList = new List<Type>();
            string parmStr = "";
            if (tObj != null)
            {
                foreach (DataDescription dataDescription in tObj)
                {
                    Type type = null;
                    DecisionsType decisionsType = dataDescription.Type;
                    if (decisionsType is DecisionsNativeType)
                        type = (decisionsType as DecisionsNativeType).ToNativeType();
                    if (type != null && (type.IsPrimitive && !dataDescription.IsList || (type == typeof(string) && !dataDescription.IsList)))
                    {
                        parmStr += "&" + dataDescription.Name + "=" + GetDefault(type);
                        paramList.Add(type);
                    }
                }
            }
            string parms = isPost? "" : "?sessionId='valid user session id'&outputType='json OR xml'";
            var request = HttpContext.Current.Request;
            // TrimEnd turns a root application path "/" into an empty string, so the URL has no
            // double slash. An empty string is returned when the request has no application path.
            if (request.ApplicationPath != null)
            {
                return string.Format("{0}://{1}{2}/{3}/{4}{5}{6}", request.Url.Scheme, request.Url.Authority,
                    request.ApplicationPath.TrimEnd('/'), "RunService", path, parms, parmStr);
            }
            return string.Empty;
        }

        /// <summary>
        /// Serializes an object's public property values into a small XML string whose root is
        /// named after the runtime type, with "[]" replaced by "s". An Item[] array therefore gives
        /// an Items root holding the properties of every element in sequence. Any exception,
        /// including one from a null argument, is caught and its message returned in place of XML.
        /// </summary>
        private static string TransformClassToXML<T>(T tObj)
        {
            XmlDocument doc = new XmlDocument();

            try
            {
                Type type = tObj.GetType();
                XmlElement root =
                    (XmlElement)
                        doc.AppendChild(doc.CreateElement(type.Name.Replace("[]", "s")));
                root.InnerText = "";

                if (type.IsArray)
                {
                    // The argument is typed as object both here and below, so the object overload
                    // of GetElement is chosen, not the DataDescription one.
                    foreach (var obj in (IEnumerable)tObj)
                    {
                        GetElement(doc, obj);
                    }
                }
                else
                {
                    GetElement(doc, tObj);
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

            return doc.InnerXml.ToString();
        }

        /// <summary>
        /// Uses XmlSerializer for the instance's runtime type and writes into a StringWriter. The
        /// output's XML declaration therefore names utf-16, the StringWriter's encoding.
        /// </summary>
        private static string XmlSerializeToString(object objectInstance)
        {
            XmlSerializer serializer = new XmlSerializer(objectInstance.GetType());
            StringBuilder sb = new StringBuilder();

            using (TextWriter writer = new StringWriter(sb))
            {
                serializer.Serialize(writer, objectInstance);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Adds one child per public property directly under the document element, so for arrays
        /// every element's properties land side by side at the same level. A null property value
        /// leaves the child empty, and the getter is invoked twice for non-null values. Nothing is
        /// added when the document has no root.
        /// </summary>
        private static void GetElement(XmlDocument doc, object obj)
        {
            Type type = obj.GetType();
            var properties = type.GetProperties();
            foreach (var prop in properties)
            {
                if (doc.DocumentElement != null)
                {
                    XmlElement element1 =
                        (XmlElement)
                            doc.DocumentElement.AppendChild(doc.CreateElement(prop.Name));
                    if (prop.GetValue(obj, null) != null)
                    {
                        element1.InnerText = prop.GetValue(obj, null).ToString();
                    }
                }
            }
        }

    }
}
