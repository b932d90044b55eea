/*
 * An IHttpModule that serves calls of the form {app}/{instance}/REST/{segment}/{segment} during
 * AuthenticateRequest. It builds the URL pattern from the server configuration, takes credentials
 * and the output type from the query string and lets a POST body in XML or JSON override them. A
 * user context is then resolved through Helper; when it wraps no user, a local-machine context is
 * substituted only for methods whose first parameter is not a user context. The result of
 * RestAPIExecutionServiceClient.ExecuteServiceMethod is written as text and the response ended,
 * and OnBeginRequest turns both the ensuing thread abort and any other exception into a completed
 * request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.APIService;
using DecisionsFramework.ServiceLayer.Services.ServiceInformation;
using DecisionsFramework.ServiceLayer.Utilities;
using RenriZa.ServerConfiguration;
using RenriZa;
using Newtonsoft.Json.Linq;

namespace RenriZa.API
{
    public class RestHandlerModule : IHttpModule
    {
        /// <summary>
        /// Compared case-insensitively with the requested output type to pick the response subtype.
        /// </summary>
        private const String JSON = "json";
        private const String XML = "xml";
        /// <summary>
        /// Set by ProcessRequest to the parsed POST body: the XmlSerializer result for XML or a
        /// JObject for JSON.
        /// </summary>
        private Object deserializedObject;
        private XmlRootAttribute xRoot;

        public void Init( HttpApplication context )
        {
            // Runs at AuthenticateRequest; requests whose path does not match the REST pattern
            // pass through untouched.
            context.AuthenticateRequest += OnBeginRequest;
        }

        private static bool IsJson( String input )
        {
            // Only the outer characters are checked after trimming: " {\"a\":1} " is JSON,
            // "<Parameters/>" is not.
            input = input.Trim();
            return ( input.StartsWith( "{" ) && input.EndsWith( "}" ) ) || ( input.StartsWith( "[" ) && input.EndsWith( "]" ) );
        }

        private void OnBeginRequest( Object sender, EventArgs eventArgs )
        {
            // Requests Helper.IsContentRequest reports as content are left to the normal pipeline.
            if ((Helper.IsContentRequest()))
            {
                return;
            }
		    try {
		                // Response.End inside ProcessRequest raises the ThreadAbortException
		                // handled below.
		                ProcessRequest();
		            } catch(ThreadAbortException) {
		                // Response.End: the abort is cancelled and the request completed here (under Mono a re-raised abort can outlive the request).
		                Thread.ResetAbort();
		                HttpContext.Current.ApplicationInstance.CompleteRequest();
		            } catch (Exception e) {
		                // Any other failure becomes a 500 with the exception message as plain
		                // text; Clear drops any output already buffered.
		                HttpContext currentContext = HttpContext.Current;
		                currentContext.Response.Clear();
		                currentContext.Response.StatusCode = 500;
		                // Stops IIS from replacing this body with its own error page.
		                currentContext.Response.TrySkipIisCustomErrors = true;
		                currentContext.Response.ContentType = "text/plain";
		                currentContext.Response.AddHeader("X-Content-Type-Options", "nosniff");
		                currentContext.Response.Write(e.Message);
		                currentContext.ApplicationInstance.CompleteRequest();
		            }
        }

        private void ProcessRequest()
        {
            HttpContext context = HttpContext.Current;
            string path = context.Request.Path;
            // With no configuration the request is not handled here.
            ServerConfiguration.ServerConfiguration config = ServerConfigurationClient.GetServerConfiguration(false, false);
            if (config != null )
            {
                List<String> instanceNames = new List <String>();
                // The default instance is always matchable; the other instance names are added
                // only when multi-instance is on.
                instanceNames.Add(config.DefaultInstanceName);

                if( config.IsMultiInstances )
                {
                    instanceNames.AddRange(config.InstanceNames);
                }

                // Builds an alternation group, e.g. "(Primary|Second)".
                string instanceUrlPattern = String.Format("({0})", String.Join("|", instanceNames.ToArray()));

                String applicationPath = HttpContext.Current.Request.ApplicationPath;
                // A root application path of "/" would otherwise produce "//" in the pattern.
                if (applicationPath == "/")
                    applicationPath = String.Empty;

                // With ApplicationPath "/app" this yields
                // "^/app/(Primary|Second)/REST/(.*)/(.*)$".
                string regexString = "^" + applicationPath + "/" + instanceUrlPattern + "/REST/(.*)/(.*)$";
                // IgnoreCase lets "/rest/" and instance names match in any letter case.
                Regex regex = new Regex(regexString, RegexOptions.IgnoreCase );

                if ( regex.IsMatch( path ) )
                {
                    Match m = regex.Match( path );

                    // Group 1 is the instance alternation, so the two segments after /REST/ are
                    // groups 2 and 3; the greedy first group means "/Primary/REST/a/b/c" gives
                    // "a/b" and "c".
                    string serviceUniqueId = m.Groups[1].Value;
                    string methodName = m.Groups[2].Value;
                    string methodUniqueId = m.Groups[3].Value;

                    string queryString = null;

                    if( !String.IsNullOrEmpty( context.Request.QueryString.ToString() ) )
                    {
                    }

                    string inputRaw = null;

                    // Query-string values are read first; body fields found later replace them.
                    String sessionId = context.Request.QueryString["sessionid"];
                    String userId = context.Request.QueryString["userid"];
                    // The password is taken from the posted body only, never from the URL.
                    String password = null;
                    String outputType = context.Request.QueryString["outputtype"];
                    String authId = context.Request.QueryString["authid"];
                    String componentRegistrationId = context.Request.QueryString["componentRegistrationId"];
                    String elementType = context.Request.QueryString["elementtype"];
                    String guest = context.Request.QueryString["guest"];

                    // Only POST reads the body; for other verbs inputRaw stays null and is passed
                    // on as null.
                    if (context.Request.RequestType == "POST")
                    {
                        using (System.IO.StreamReader sr = new System.IO.StreamReader(context.Request.InputStream))
                        {
                            string requestFromPostDataString = sr.ReadToEnd();

                            if (context.Request.ContentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
                            {
                                // A urlencoded body is decoded as one string, so
                                // "%7B%22userid%22%3A%22u%22%7D" becomes {"userid":"u"}.
                                inputRaw = context.Server.UrlDecode(requestFromPostDataString);
                            }
                            else
                            {
                                inputRaw = requestFromPostDataString;
                            }
                        }
                    }


                    // Any non-empty body that is not JSON-shaped is read as XML under a
                    // <Parameters> root.
                    if (!String.IsNullOrEmpty(inputRaw) && !IsJson(inputRaw))
                    {
                        xRoot = new XmlRootAttribute();
                        xRoot.ElementName = "Parameters";
                        xRoot.IsNullable = true;
                        XmlSerializer xser = new XmlSerializer(typeof(object), xRoot);

                        // Line breaks are stripped before deserializing.
                        using (TextReader reader = new StringReader(inputRaw.Replace(Environment.NewLine, "")))
                        {
                            deserializedObject = xser.Deserialize(reader);
                        }
                        // When the deserialized result is not enumerable the loop runs zero times.
                        foreach (Object o in (deserializedObject as IEnumerable) ?? new Object[0])
                        {
                            XmlNode node = o as XmlNode;


                            // Node names match case-insensitively, unknown names are ignored, and
                            // a repeated name keeps its last value.
                            switch (node.Name.ToUpper())
                            {
                                case "USERID":
                                    userId = node.InnerText;
                                    break;
                                case "PASSWORD":
                                    password = node.InnerText;
                                    break;
                                case "OUTPUTTYPE":
                                    outputType = node.InnerText;
                                    break;
                                case "SESSIONID":
                                    sessionId = node.InnerText;
                                    break;
                                case "AUTHID":
                                    authId = node.InnerText;
                                    break;
                                case "GUEST":
                                    guest = node.InnerText;
                                    break;
                            }
                        }
                    }
                    else if (!String.IsNullOrEmpty(inputRaw) && IsJson(inputRaw))
                    {
                        // HTML entities such as &quot; are decoded before parsing.
                        deserializedObject = JObject.Parse(System.Web.HttpUtility.HtmlDecode(inputRaw));
                        JObject jObj = (JObject)deserializedObject;
                        JToken value;
                        // Each field overrides the query value only when its key is present,
                        // matched without regard to case.
                        jObj.TryGetValue(GetJTokenKeyFromJObject(jObj, "userid"), out value);
                        if (value != null)
                            userId = value.ToString();
                        jObj.TryGetValue(GetJTokenKeyFromJObject(jObj, "password"), out value);
                        if (value != null)
                            password = value.ToString();
                        jObj.TryGetValue(GetJTokenKeyFromJObject(jObj, "outputtype"), out value);
                        if (value != null)
                            outputType = value.ToString();
                        jObj.TryGetValue(GetJTokenKeyFromJObject(jObj, "sessionid"), out value);
                        if (value != null)
                            sessionId = value.ToString();
                        jObj.TryGetValue(GetJTokenKeyFromJObject(jObj, "authid"), out value);
                        if (value != null)
                            authId = value.ToString();
                        jObj.TryGetValue(GetJTokenKeyFromJObject(jObj, "guest"), out value);
                        if (value != null)
                            guest = value.ToString();
                    }

                    AuthParams authParams = new AuthParams()
                    {
                        GuestAccount = guest,
                        SessionID = sessionId,
                        UserId = userId,
                        Password = password,
                        AuthId = authId
                    };

                    AbstractUserContext userContext = Helper.GetUserContext(authParams, context);

                    // A wrapper with no inner context means no user was authenticated; the
                    // method's signature decides what happens next.
                    if( userContext != null && (userContext as WebHostWrappedUserContext).WrappedUserContext == null )
                    {
                        ServiceInformationServiceClient infoClient = new ServiceInformationServiceClient();
                        // The lookup itself runs as the local machine, since no user is available.
                        var methodInfo = infoClient.GetMethodInfo( new LocalMachineUserContext(), methodName, methodUniqueId );
                        // When method information or its parameters are missing the context is
                        // left as is and execution continues.
                        if ( methodInfo != null && methodInfo.MethodParameters != null )
                        {
                            List<String> acceptableAuthParameterTypes = new List<string>();
                            acceptableAuthParameterTypes.Add( typeof( AbstractUserContext ).FullName );

                            // Every concrete subclass of AbstractUserContext in its assembly also
                            // counts as an authentication parameter.
                            var abstractUserContextTypes = from myType in
                                Assembly.GetAssembly( typeof( AbstractUserContext ) ).GetTypes()
                                               where myType.IsClass && !myType.IsAbstract && myType.IsSubclassOf( typeof( AbstractUserContext ) )
                                               select myType;
                            foreach( Type userContextType in abstractUserContextTypes )
                            {
                                acceptableAuthParameterTypes.Add( userContextType.FullName );
                            }

                            var param = methodInfo.MethodParameters.FirstOrDefault();
                            // A method with no parameters, or whose first parameter is not a user
                            // context type, is run as the local machine.
                            if( param == null || !acceptableAuthParameterTypes.Contains( param.TypeInfo.NodeInfo.FullTypeName ) )
                            {
                                (userContext as WebHostWrappedUserContext).WrappedUserContext = new LocalMachineUserContext();
                            }
                            else
                            {
                                // A method that expects a user context gets 403; End raises the
                                // abort that OnBeginRequest completes.
                                context.Response.Write("Authentication parameter not passed for this service method.");
                                context.Response.StatusCode = 403;
                                context.Response.End();
                                return;
                            }
                        }
                    }

                    RestAPIExecutionServiceClient srv = new RestAPIExecutionServiceClient();
                    // The raw body and the query-string pairs from
                    // RunService.GetDataPairFromQueryString are both passed to the executor.
                    String output = srv.ExecuteServiceMethod( userContext, outputType, methodName, methodUniqueId, inputRaw, RunService.GetDataPairFromQueryString() );

                    // Content type becomes text/xml, text/json or text/plain according to
                    // outputType.
                    context.Response.ContentType = "text/" + GetResponseSubtype( outputType );
                    context.Response.AddHeader( "X-Content-Type-Options", "nosniff" );
                    context.Response.Write( output );
                    context.Response.End();
                }
            }
        }
        /// <summary>
        /// "XML" gives "xml", "Json" gives "json", and null or any other value gives "plain".
        /// </summary>
        private static string GetResponseSubtype( string outputType )
        {
            if ( String.Equals( outputType, XML, StringComparison.OrdinalIgnoreCase ) )
                return XML;
            if ( String.Equals( outputType, JSON, StringComparison.OrdinalIgnoreCase ) )
                return JSON;
            return "plain";
        }

        /// <summary>
        /// Returns the object's own spelling of a key matched case-insensitively, e.g. "UserID" for
        /// "userid"; with no match it returns keyName, which TryGetValue then fails to find.
        /// </summary>
        private string GetJTokenKeyFromJObject(JObject jObj, string keyName)
        {
            var tokenNames = jObj.Properties().Select(p => p.Name).Where(s => s.Equals(keyName, StringComparison.OrdinalIgnoreCase)).ToList();
            if (tokenNames.Any())
                return tokenNames.FirstOrDefault();

            return keyName;
        }

        #region IHttpModule Members

        /// <summary>
        /// The module holds nothing that needs releasing.
        /// </summary>
        public void Dispose()
        {
            
        }

        #endregion
    }
}
