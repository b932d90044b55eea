/*
 * Lets API callers run a flow or rule over HTTP through the RunService route and get its outputs
 * back as XML or JSON. RouteRunService gives each request a fresh RunService carrying the route
 * data. Its catch-all symbol names the element by folder path when no componentRegistrationId is
 * given. Inputs come from a serviceInput form field or the request body, parsed as XML or JSON,
 * and otherwise fall back to the query-string pairs.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Routing;
using System.Xml.Linq;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RenriZa.Code;

namespace RenriZa {

    public class RouteRunService : IRouteHandler
    {
        public System.Web.IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            IHttpHandler handler = Activator.CreateInstance(typeof(RunService)) as IHttpHandler;
            // The route data must be set before ProcessRequest runs, since the symbol lookup reads
            // RouteData.Values.
            if (handler is RunService)
                ((RunService)handler).RouteData = requestContext.RouteData;
            return handler;
        }
   }
}

namespace RenriZa
{
    /// <summary>
    /// Runs the flow or rule named by the route's symbol ("Folder/Name") for API callers.
    /// </summary>
    public class RunService : IHttpHandler
    {
        public RouteData RouteData { get; set; }

        public bool IsReusable
        {
            get { return false; }
        }

        /// <summary>
        /// Runs the flow or rule given by componentRegistrationId (and elementtype), else by the
        /// symbol path, for the sessionId or the signed-in user, and writes its outputs as outputType (Xml or Json). An
        /// error answers 500 with its message.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            ServiceClientsAspNetHelper.Setup();
            HttpRequest request = context.Request;
            try
            {
                // Without sessionId: the signed-in user (the rewrite engine strips the sessionId of a signed-in GET by redirect).
                AbstractUserContext userContext = string.IsNullOrEmpty(request["sessionId"]) ? UserContextHolder.GetCurrentUserContext() : new SessionUserContext { SessionValue = request["sessionId"] };
                // Parsing ignores case, so "json" selects Json; an unknown name makes Enum.Parse
                // throw and ends in a 500, while an undefined number such as "7" parses and
                // reaches the NotSupported branch.
                OutputType outputType = string.IsNullOrEmpty(request["outputType"]) ? OutputType.Xml : (OutputType)Enum.Parse(typeof(OutputType), request["outputType"], true);
                string elementId = request["componentRegistrationId"];
                if (string.IsNullOrEmpty(elementId))
                {
                    string symbol = (RouteData.Values["symbol"] ?? "").ToString(); //Path: Folder/Name
                    // The last slash splits folder from name, e.g. "Flows/Billing/Charge" looks up
                    // folder "Flows/Billing" and element "Charge". A symbol with no slash, or an
                    // unknown folder or name, leads to the ArgumentException below.
                    int slash = symbol.LastIndexOf("/", StringComparison.Ordinal);
                    Folder folder = slash < 0 ? null : ServicesHolder.FolderServiceClient.GetFolderByPath(userContext, symbol.Substring(0, slash));
                    ElementRegistration registration = folder == null ? null : ServicesHolder.ConfigurationStorageServiceClient.FindConfigurationsInFolderByName(userContext, folder.FolderID, symbol.Substring(slash + 1)).FirstOrDefault();
                    if (registration == null)
                        throw new ArgumentException(string.Format("No flow or rule was found at '{0}'.", symbol));
                    elementId = registration.ComponentRegistrationId;
                }
                DataPair[] outputs = ServicesHolder.FlowRuleExecutionAPIService.RunFlowOrRule(userContext, elementId, request["elementtype"], GetInputs(request));
                if (outputType == OutputType.Json)
                {
                    context.Response.ContentType = "application/json";
                    // Each output becomes a property named after it; the JObject constructor
                    // throws if two outputs share a name, whereas the XML branch allows
                    // duplicates.
                    context.Response.Write(new JObject(outputs.Select(o => new JProperty(o.Name, o.OutputValue))).ToString(Formatting.None));
                }
                else if (outputType == OutputType.Xml)
                {
                    context.Response.ContentType = "text/xml";
                    context.Response.Write(new XElement("Result", outputs.Select(o => new XElement(o.Name, o.OutputValue))).ToString(SaveOptions.DisableFormatting));
                }
                else
                    throw new NotSupportedException(string.Format("The output type {0} is not supported here.", outputType));
            }
            catch (Exception e)
            {
                // Status and message are sent first, and then the content type is switched to
                // plain text.
                Helper.SendResponseCode(context, 500, e.Message);
                context.Response.ContentType = "text/plain";
            }
        }

        /// <summary>
        /// The inputs: the serviceInput field or the request body, as XML (root "Object") or JSON;
        /// without either, the query-string pairs.
        /// </summary>
        private static DataPair[] GetInputs(HttpRequest request)
        {
            // The form field is used first; only when it is absent is the whole body read, and an
            // empty body becomes "", which falls through to the query-string pairs.
            string serviceInput = request.Form["serviceInput"];
            if (serviceInput == null)
                using (var reader = new StreamReader(request.InputStream))
                    serviceInput = reader.ReadToEnd();
            serviceInput = serviceInput.Trim();
            // Only the first non-blank character decides. "<Object><A>1</A></Object>" gives pair
            // A="1" (the root's name is not checked), and {"A":1} also gives A="1". Anything else,
            // such as "A=1", is ignored in favor of the query string.
            InputType inputType = serviceInput.StartsWith("<") ? InputType.Xml : serviceInput.StartsWith("{") ? InputType.Json : InputType.Plain;
            switch (inputType)
            {
                case InputType.Xml:
                    return XElement.Parse(serviceInput).Elements().Select(e => new DataPair(e.Name.LocalName, e.Value)).ToArray();
                case InputType.Json:
                    return JObject.Parse(serviceInput).Properties().Select(p => new DataPair(p.Name, p.Value.ToString())).ToArray();
                default:
                    return GetDataPairFromQueryString();
            }
        }

        /// <summary>Every query-string pair of the current request as a DataPair.</summary>
        public static DataPair[] GetDataPairFromQueryString()
        {
            var query = HttpContext.Current.Request.QueryString;
            var pairs = new System.Collections.Generic.List<DataPair>();
            // A part without '=' is stored under a null key and skipped, and a repeated key joins
            // its values, so "?a=1&a=2&flag" yields only a="1,2".
            foreach (string key in query.AllKeys)
                if (key != null)
                    pairs.Add(new DataPair(key, query[key]));
            return pairs.ToArray();
        }
    }
}
