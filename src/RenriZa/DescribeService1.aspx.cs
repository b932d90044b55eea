/*
 * Builds a help page describing how to call a stored flow or rule through a RunService URL.
 * Page_Load reads the "symbol" route value as "folder path/name" and collects credentials from a
 * POSTed form body or the query string into the three fields. It then builds a session or password
 * user context, finds the named configuration in that folder, and asks the flow or rule execution
 * service for its input descriptions. OutputResponse fills the page controls: a GET URL only when
 * every input is simple, a POST URL, credential examples, and sample XML and JSON bodies. GetXml
 * and GetJsonString share GetDefault for placeholder values. The fields are set in Page_Load and
 * read by OutputResponse, so that order is required.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Xml;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Flow.Service.Execution;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Utilities;

namespace RenriZa
{
    public partial class DescribeService1 : System.Web.UI.Page
    {
        /// <summary>
        /// Filled first from the POST body, then from the query string for whatever stayed empty.
        /// OutputResponse reads them to print credential examples.
        /// </summary>
        private string sessionId = null;
        private string userName = null;
        private string password = null;
        
        protected void Page_Load(object sender, EventArgs e)
        {
            
            var httpRequest = HttpContext.Current.Request;
            // Without a symbol route value the method returns without touching any control.
            var symbol = RouteData.Values["symbol"];
            if (symbol != null)
            {
                // Only POST bodies are parsed. A GET request takes its credentials from the query
                // string alone.
                if (httpRequest.RequestType == "POST")
                {
                    using (var receiveStream = new StreamReader(httpRequest.InputStream))
                    {
                        var formData = receiveStream.ReadToEnd();
                        // The body is parsed by hand as '&'-separated key=value pairs. Splitting
                        // on '=' with RemoveEmptyEntries means "a=b=c" yields value "b", and
                        // "password=" yields a single entry.
                        var fieldSets = formData.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var parameter in fieldSets)
                        {
                            var data = parameter.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                            // Pairs with no value are skipped, so an empty field leaves its field
                            // unchanged.
                            if (data.Length < 2)
                                continue;
                            var param = data[0];
                            var value = data[1];
                            // Splitting happens before UrlDecode, so an encoded comma "%2C" stays
                            // inside one value while a literal comma splits it. The last piece
                            // wins: "userName=a,b" leaves userName "b".
                            var inputs = value.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
                        
                            foreach (var input in inputs)
                            {
                                var val = HttpContext.Current.Server.UrlDecode(input);

                                // Keys other than these three are ignored.
                                switch (param)
                                {
                                    case "sessionId":
                                        sessionId = val;
                                        break;
                                    case "userName":
                                        userName = val;
                                        break;
                                    case "password":
                                        password = val;
                                        break;
                                }
                            }
                        }
                    }
                }
                
                var symbolString = symbol.ToString();

                // Query values apply only where the body left a field empty.
                if (String.IsNullOrEmpty(sessionId))
                    sessionId = Request.QueryString["sessionId"];

                // userName is read from the query only when the body gave neither userName nor
                // password. The password is never read from the query, so a query userName always
                // ends in the "Invalid credentials" exception below.
                if (String.IsNullOrEmpty(userName) && String.IsNullOrEmpty(password))
                {
                    userName = Request.QueryString["userName"];
                }

                // The symbol is split at its last '/': "Sales/Quotes/PriceFlow" gives path
                // "Sales/Quotes" and flowName "PriceFlow". A symbol with no '/' makes LastIndexOf
                // return -1, and Substring(0, -1) throws ArgumentOutOfRangeException.
                var path = symbolString.Substring(0, symbolString.LastIndexOf("/", StringComparison.Ordinal));
                var flowName = symbolString.Substring(symbolString.LastIndexOf("/", StringComparison.Ordinal) + 1);

                var folderServiceClient = new FolderServiceClient();
                var configurationStorageServiceClient = new ConfigurationStorageServiceClient();

                AbstractUserContext abstractUserContext;

                // Exactly one credential kind must be present: a session id alone, or a user name
                // plus password with no session id. Any mix of the two, or neither, throws.
                if(String.IsNullOrEmpty(sessionId) && !String.IsNullOrEmpty(userName) && !String.IsNullOrEmpty(password))
                {
                    abstractUserContext = new PasswordCredentialsUserContext{UserID = userName, Password = password};
                }
                else if(!String.IsNullOrEmpty(sessionId) && String.IsNullOrEmpty(userName) && String.IsNullOrEmpty(password))
                {
                    abstractUserContext = new SessionUserContext { SessionValue = sessionId };
                }
                else
                {
                    throw new Exception("Invalid credentials");
                }

                var folderForConfig = folderServiceClient.GetFolderByPath(abstractUserContext, path);

                var configurations = configurationStorageServiceClient.FindConfigurationsInFolderByName(abstractUserContext, folderForConfig.FolderID, flowName);
                
                // Only the first configuration with this name in the folder is used. When none
                // exists, the page is left unfilled.
                var config = configurations.FirstOrDefault();

                if (config != null)
                {
                    // When the attributes hold neither Flow nor Rule, FirstOrDefault returns
                    // default(ElementType), which the check below then tests.
                    var elementType = config.ElementAttribute.FirstOrDefault(s => s == ElementType.Flow || s == ElementType.Rule);

                    heading.InnerText = config.EntityName;

                    // The switch covers exactly the two values the condition admits. Each branch
                    // passes the input descriptions to OutputResponse.
                    if (elementType == ElementType.Flow || elementType == ElementType.Rule)
                    {
                        switch (elementType)
                        {
                            case ElementType.Flow:
                                var flowExecServiceClient = new FlowExecutionServiceClient();
                                var flowInputs = flowExecServiceClient.GetFlowInputs(abstractUserContext, config.ComponentRegistrationId);
                                OutputResponse(flowInputs);
                                break;
                            case ElementType.Rule:
                                var ruleExecServiceClient = new RuleExecutionServiceClient();
                                var ruleInputs = ruleExecServiceClient.GetRuleInputs(abstractUserContext, config.ComponentRegistrationId);
                                OutputResponse(ruleInputs);
                                break;
                        }
                    }
                    else
                    {
                        throw new Exception("Invalid Elementregistration type.");
                    }
                    
                }
            }
        }

        /// <summary>
        /// Fills the page controls from the input descriptions. tObj may be null, which the checks
        /// below treat as no inputs.
        /// </summary>
        private void OutputResponse(DataDescription[] tObj)
        {
            var httpRequest = HttpContext.Current.Request;
            var path = RouteData.Values["symbol"].ToString();
            var isComplex = false;
            if (tObj != null)
            {
                foreach (var dataDescription in tObj)
                {
                    System.Type type = null;
                    var decisionsType = dataDescription.Type;
                    var nativeType = decisionsType as DecisionsNativeType;
                    if (nativeType != null)
                        type = nativeType.ToNativeType();
                    // An input counts as complex when its type is not a DecisionsNativeType, which
                    // leaves type null, or when it converts to a non-primitive other than string.
                    // For example, int and string inputs keep isComplex false, but a DateTime
                    // input, a struct that is not primitive, sets it.
                    if ((type == null || !type.IsPrimitive && type != typeof(string)) && !isComplex)
                        isComplex = true;
                }
            }

            // A single complex input hides both GET sections, since only simple values are placed
            // in the query string.
            if (!isComplex)
            {
                geturl.InnerText = GetUrl(path, tObj, false);
                // The example GET URL uses fixed sample folder and flow names. String.Format
                // prints a null sessionId as empty, which happens when credentials were a user
                // name and password.
                getexampleurl.InnerText = string.Format("{0}://{1}{2}/RunService/folder1/flow1?sessionId={3}&myInput=testInput", httpRequest.Url.Scheme,
                                                    httpRequest.Url.Authority,
                                                    httpRequest.ApplicationPath.TrimEnd('/'), sessionId
                                                    );
            }
            else
            {
                getDiv.Visible = false;
                getExampleDiv.Visible = false;
            }
                

            // With no inputs, the input section is hidden and the example block is shifted left.
            if (tObj == null || tObj.Length == 0)
            {
                inputPost.Visible = false;
                exampleDiv.Style.Add("margin-left", "0");
                breakDiv.InnerHtml = "<br />";
            }

            // Passing null tObj with isPost true yields the bare RunService URL with no query
            // string.
            posturl.InnerText = GetUrl(path, null, true);

            var div = new HtmlGenericControl("DIV");

            var xmlSpan = new HtmlGenericControl("span");
            var jsonSpan = new HtmlGenericControl("span");

            // The session id and user name are HTML-encoded before going into InnerHtml. The
            // password is never echoed; only placeholder text is shown.
            if (!String.IsNullOrEmpty(sessionId))
            {
                var htmlGenericControl = new HtmlGenericControl("span");
                htmlGenericControl.InnerHtml = String.Format("<span class='params'>sessionId:</span>  {0}", HttpUtility.HtmlEncode(sessionId));
                postExampleSessionId.Controls.Add(htmlGenericControl);
            }

            if (!String.IsNullOrEmpty(userName) && !String.IsNullOrEmpty(password))
            {
                var mainDiv = new HtmlGenericControl("div");
                var userNameDiv = new HtmlGenericControl("div");
                var passwordDiv = new HtmlGenericControl("div");

                userNameDiv.InnerHtml = String.Format("<span class='params'>userName:</span> {0}", HttpUtility.HtmlEncode(userName));
                passwordDiv.InnerHtml = "<span class='params'>password:</span> User's password";
                mainDiv.Controls.Add(userNameDiv);
                mainDiv.Controls.Add(passwordDiv);

                postExampleSessionId.Controls.Add(mainDiv);
            }

            // Both spans share the "xmlSpan" CSS class.
            xmlSpan.Attributes.Add("class", "xmlSpan");
            jsonSpan.Attributes.Add("class", "xmlSpan");

            // A null input array becomes an empty one, so the samples render as just
            // "<Object></Object>" and "{}".
            xmlSpan.InnerHtml = GetXml(tObj ?? new DataDescription[0]);
            jsonSpan.InnerHtml = GetJsonString(tObj ?? new DataDescription[0]);

            xml.Controls.Add(xmlSpan);
            json.Controls.Add(jsonSpan);
            
            postParameter.Controls.Add(div);

            if (httpRequest.ApplicationPath != null)
                postexampleurl.InnerText = string.Format("{0}://{1}{2}/RunService/folder1/flow1", httpRequest.Url.Scheme,
                                                     httpRequest.Url.Authority,
                                                     httpRequest.ApplicationPath.TrimEnd('/'));
        }
        
        private static string GetUrl(string path, DataDescription[] tObj, bool isPost)
        {
            var result = string.Empty;
            if (tObj != null)
            {
                var isComplex = false;
                foreach (var dataDescription in tObj)
                {
                    System.Type type = null;
                    var decisionsType = dataDescription.Type;
                    var nativeType = decisionsType as DecisionsNativeType;
                    if (nativeType != null)
                        type = nativeType.ToNativeType();
                    // List inputs are left out of the query even when their element type is
                    // simple.
                    if ((type.IsPrimitive && !dataDescription.IsList) ||
                        (type == typeof(string)) && !dataDescription.IsList)
                        result += "&" + dataDescription.Name + "=" + GetDefault(type);

                    if (!type.IsPrimitive && type != typeof(string) && !isComplex)
                        isComplex = true;
                }

                // One complex input discards all pairs gathered so far, leaving only the base URL
                // and sample query.
                if (isComplex)
                    result = string.Empty;
                
            }

            // The quotes and the text inside them are literal placeholders shown to the reader.
            var sampleQuery = !isPost ? "?sessionId='valid user session id'&outputType='json OR xml'" : "";

            HttpRequest httpRequest = HttpContext.Current.Request;

            if (httpRequest.ApplicationPath != null)
                return string.Format("{0}://{1}{2}/{3}/{4}{5}{6}", httpRequest.Url.Scheme,
                                                         httpRequest.Url.Authority,
                                                         httpRequest.ApplicationPath.TrimEnd('/'), "RunService",
                                                         path, sampleQuery, result);
            // Reached only when ApplicationPath is null.
            return string.Empty;
        }

        /// <summary>
        /// Builds an HTML fragment that displays a sample JSON object. Each member sits in a "pad"
        /// span followed by an empty "cl" span. Simple inputs become "name":default, and simple
        /// lists become "name":[default]. Anything else becomes an object listing its public
        /// properties with their defaults, wrapped as [{...}] for lists. For example, int Count and
        /// a string list Tags give {"Count":0,"Tags":[null]} with span markup in between.
        /// </summary>
        private string GetJsonString(DataDescription[] tObj)
        {
            var builder = new StringBuilder();
            builder.Append("{");
            builder.Append("<span class='cl' ></span>");
            foreach (var dataDescription in tObj)
            {
                System.Type type = null;
                var decisionsType = dataDescription.Type;
                var nativeType = decisionsType as DecisionsNativeType;
                if (nativeType != null)
                    type = nativeType.ToNativeType();
                if (type != null && ((type.IsPrimitive && !dataDescription.IsList) ||
                    (type == typeof(string)) && !dataDescription.IsList))
                {
                    builder.Append("<span class = 'pad'>");
                    builder.Append('\"');
                    builder.Append(dataDescription.Name);
                    builder.Append('\"');
                    builder.Append(":");
                    builder.Append(GetDefault(type));
                    builder.Append(",");
                    builder.Append("</span>");
                    builder.Append("<span class='cl' ></span>");
                }
                else if (type != null && ((type.IsPrimitive && dataDescription.IsList) ||
                    (type == typeof(string)) && dataDescription.IsList))
                {
                    builder.Append("<span class = 'pad'>");
                    builder.Append('\"');
                    builder.Append(dataDescription.Name);
                    builder.Append('\"');
                    builder.Append(":[");
                    builder.Append(GetDefault(type));
                    builder.Append("],");
                    builder.Append("</span>");
                    builder.Append("<span class='cl' ></span>");
                }
                else
                {
                    builder.Append("<span class = 'pad'>");
                    builder.Append('\"');
                    builder.Append(dataDescription.Name);
                    builder.Append('\"');
                    builder.Append(dataDescription.IsList ? ":[{" : ":{");
                    // A non-native type leaves type null, giving an empty object such as
                    // "name":{}.
                    var complexProperties = type != null ? type.GetProperties() : new PropertyInfo[0];

                    foreach (var propertyInfo in complexProperties)
                    {
                        builder.Append("<span class = 'pad'>");
                        builder.Append('\"');
                        builder.Append(propertyInfo.Name);
                        builder.Append('\"');
                        builder.Append(":");
                        builder.Append(GetDefault(propertyInfo.PropertyType));
                        builder.Append(",");
                        builder.Append("</span>");
                        builder.Append("<span class='cl' ></span>");
                    }

                    // Drops the comma after the last property. The removal is skipped when the
                    // type has no properties, because the last comma would then belong to the
                    // preceding member.
                    int char2Remove = builder.ToString().LastIndexOf(',');
                    if (char2Remove >= 0 && complexProperties.Length > 0) builder.Remove(char2Remove, 1);
                    // The comma after each member is kept here; the final one is stripped at the
                    // end.
                    builder.Append(dataDescription.IsList ? "}]," : "},");
                    builder.Append("</span>");
                    builder.Append("<span class='cl' ></span>");
                }
            }

            // Strips the comma after the final member so the text closes with "}" instead of ",}".
            // With no members there is no comma, and nothing is removed.
            int charToRemove = builder.ToString().LastIndexOf(',');
            if (charToRemove >= 0) builder.Remove(charToRemove, 1);
            builder.Append("}");
            return builder.ToString();
        }
        /// <summary>
        /// Builds the same sample shape as raw XML text through an XmlDocument, delegating each
        /// input to GetElement under an "Object" root.
        /// </summary>
        private string GetXmlString(DataDescription[] tObj)
        {
            var builder = new StringBuilder();
            var doc = new XmlDocument();
            var rootNode = doc.CreateElement("Object");
            doc.AppendChild(rootNode);
            foreach (var dataDescription in tObj)
            {
                GetElement(doc, dataDescription);
            }

            builder.Append(doc.InnerXml.ToString());

            return builder.ToString();
        }
        /// <summary>
        /// Builds an HTML fragment that displays sample XML. Every tag is HTML-encoded so the
        /// browser shows it as text, and each element sits in a "pad" span followed by an empty
        /// "cl" span. Simple inputs give &lt;Name&gt;default&lt;/Name&gt;. Simple lists nest one
        /// same-named child, such as &lt;Tags&gt;&lt;Tags&gt;null&lt;/Tags&gt;&lt;/Tags&gt;.
        /// Complex inputs list their public properties with their defaults.
        /// </summary>
        private string GetXml(DataDescription[] tObj)
        {
            var builder = new StringBuilder();
            
            builder.Append("<span class='cl' ></span>");
            builder.Append(HttpUtility.HtmlEncode("<Object>"));
            foreach (var dataDescription in tObj)
            {
                System.Type type = null;
                var decisionsType = dataDescription.Type;
                var nativeType = decisionsType as DecisionsNativeType;
                if (nativeType != null)
                    type = nativeType.ToNativeType();
                // This simple-versus-list-versus-complex test is repeated in GetJsonString and
                // GetElement, so the three samples share the same shape.
                if (type != null && ((type.IsPrimitive && !dataDescription.IsList) ||
                    (type == typeof(string)) && !dataDescription.IsList))
                {
                    builder.Append("<span class = 'pad'>");
                    builder.Append(HttpUtility.HtmlEncode('<'));
                    builder.Append(HttpUtility.HtmlEncode(dataDescription.Name));
                    builder.Append(HttpUtility.HtmlEncode('>'));
                    builder.Append(HttpUtility.HtmlEncode(GetDefault(type)));
                    builder.Append(HttpUtility.HtmlEncode("</"));
                    builder.Append(HttpUtility.HtmlEncode(dataDescription.Name));
                    builder.Append(HttpUtility.HtmlEncode('>'));
                    builder.Append("</span>");
                    builder.Append("<span class='cl' ></span>");
                }
                else if (type != null && ((type.IsPrimitive && dataDescription.IsList) ||
                    (type == typeof(string)) && dataDescription.IsList))
                {
                    builder.Append("<span class = 'pad'>");
                    builder.Append(HttpUtility.HtmlEncode('<'));
                    builder.Append(HttpUtility.HtmlEncode(dataDescription.Name));
                    builder.Append(HttpUtility.HtmlEncode('>'));
                    builder.Append(HttpUtility.HtmlEncode('<'));
                    builder.Append(HttpUtility.HtmlEncode(dataDescription.Name));
                    builder.Append(HttpUtility.HtmlEncode('>'));
                    builder.Append(HttpUtility.HtmlEncode(GetDefault(type)));
                    builder.Append(HttpUtility.HtmlEncode("</"));
                    builder.Append(HttpUtility.HtmlEncode(dataDescription.Name));
                    builder.Append(HttpUtility.HtmlEncode('>'));
                    builder.Append(HttpUtility.HtmlEncode("</"));
                    builder.Append(HttpUtility.HtmlEncode(dataDescription.Name));
                    builder.Append(HttpUtility.HtmlEncode('>'));
                    builder.Append("</span>");
                    builder.Append("<span class='cl' ></span>");
                }
                else
                {
                    builder.Append("<span class = 'pad'>");
                    builder.Append(HttpUtility.HtmlEncode('<'));
                    builder.Append(HttpUtility.HtmlEncode(dataDescription.Name));
                    builder.Append(HttpUtility.HtmlEncode('>'));
                    // For complex lists the input name is opened twice, mirroring the simple-list
                    // nesting. The matching double close follows the properties.
                    if (dataDescription.IsList)
                    {
                        builder.Append(HttpUtility.HtmlEncode('<'));
                        builder.Append(HttpUtility.HtmlEncode(dataDescription.Name));
                        builder.Append(HttpUtility.HtmlEncode('>'));
                    }

                    // A non-native complex input prints only its wrapper tags, with no child
                    // properties.
                    if (type != null)
                    {
                        var complexProperties = type.GetProperties();

                        foreach (var propertyInfo in complexProperties)
                        {
                            builder.Append("<span class = 'pad'>");
                            builder.Append(HttpUtility.HtmlEncode('<'));
                            builder.Append(HttpUtility.HtmlEncode(propertyInfo.Name));
                            builder.Append(HttpUtility.HtmlEncode('>'));
                            builder.Append(HttpUtility.HtmlEncode(GetDefault(propertyInfo.PropertyType)));
                            builder.Append(HttpUtility.HtmlEncode("</"));
                            builder.Append(HttpUtility.HtmlEncode(propertyInfo.Name));
                            builder.Append(HttpUtility.HtmlEncode('>'));
                            builder.Append("</span>");
                            builder.Append("<span class='cl' ></span>");    
                        }
                    }
                    builder.Append(HttpUtility.HtmlEncode("</"));
                    builder.Append(HttpUtility.HtmlEncode(dataDescription.Name));
                    builder.Append(HttpUtility.HtmlEncode('>'));
                    if (dataDescription.IsList)
                    {
                        builder.Append(HttpUtility.HtmlEncode("</"));
                        builder.Append(HttpUtility.HtmlEncode(dataDescription.Name));
                        builder.Append(HttpUtility.HtmlEncode('>'));
                    }   
                    builder.Append("</span>");
                    builder.Append("<span class='cl' ></span>");
                }
            }

            // The closing "</div>" is appended after the encoded root tag as literal markup.
            builder.Append(HttpUtility.HtmlEncode("</Object>"));
            builder.Append("</div>");
            return builder.ToString();
        }

        /// <summary>
        /// Appends one element for dataDescription under the document root, using the same simple,
        /// simple-list and complex shapes as GetXml. Values are GetDefault's result via ToString,
        /// so an int gives "0" and a reference type gives "null".
        /// </summary>
        private static void GetElement(XmlDocument doc, DataDescription dataDescription)
        {
            System.Type type = null;
            var decisionsType = dataDescription.Type;
            var nativeType = decisionsType as DecisionsNativeType;
            if (nativeType != null)
                type = nativeType.ToNativeType();
            if (type != null && ((type.IsPrimitive && !dataDescription.IsList) ||
                (type == typeof(string)) && !dataDescription.IsList))
            {
                var element = (XmlElement)doc.DocumentElement.AppendChild(doc.CreateElement(dataDescription.Name));
                // Add the node value.
                element.InnerText = GetDefault(type).ToString();
            }
            else if (type != null && ((type.IsPrimitive && dataDescription.IsList) ||
                (type == typeof(string)) && dataDescription.IsList))
            {
                var element = (XmlElement)doc.DocumentElement.AppendChild(doc.CreateElement(dataDescription.Name));
                var childElement =
                    (XmlElement)element.AppendChild(doc.CreateElement(dataDescription.Name));
                childElement.InnerText = GetDefault(type).ToString();
            }
            else
            {
                // Complex lists nest a same-named child element, and the properties go inside that
                // child.
                XmlElement element;
                if (dataDescription.IsList)
                {
                    var elementParent = (XmlElement)doc.DocumentElement.AppendChild(doc.CreateElement(dataDescription.Name));
                    element =
                        (XmlElement)elementParent.AppendChild(doc.CreateElement(dataDescription.Name));
                }
                else
                {
                    element =
                        (XmlElement)doc.DocumentElement.AppendChild(doc.CreateElement(dataDescription.Name));    
                }
                
                var complexProperties = type.GetProperties();

                foreach (var propertyInfo in complexProperties)
                {
                    var childElement =
                        (XmlElement)element.AppendChild(doc.CreateElement(propertyInfo.Name));
                    childElement.InnerText = GetDefault(propertyInfo.PropertyType).ToString();
                }
            }
        }
        /// <summary>
        /// Returns a boxed default for value types, such as 0 for int and false for bool. Every
        /// reference type, string included, gets the text "null", so all three samples print null
        /// for those.
        /// </summary>
        public static object GetDefault(System.Type type)
        {
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            return "null";
        }
    }
}
