/*
 * Completes a waiting custom-form step from an HTTP request and turns the flow engine's next
 * instruction into a response. PostCustomFormDataToFlow, as the route handler, creates a new
 * handler for each request and passes it the route data. The handler requires flowTrackingId,
 * stepTrackingId and OutcomePath, and sends them with every query-string and form field to
 * CompleteStep. It then redirects to a form handler, the next form or a close URL, auto-posts a
 * finished instruction as JSON, or writes the instruction as XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Web;
using System.Web.Routing;
using DecisionsFramework;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.CoreSteps;
using DecisionsFramework.Design.Flow.Service.Execution;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using RenriZa.Code;

namespace RenriZa
{
    public class PostCustomFormDataToFlow : IRouteHandler
    {
        public IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            // A new handler is created for each call and given the request's route data before it
            // is returned.
            IHttpHandler handler = Activator.CreateInstance(typeof(PostCustomFormDataToFlowHandler)) as IHttpHandler;

            if (handler is PostCustomFormDataToFlowHandler)
                ((PostCustomFormDataToFlowHandler)handler).RouteData = requestContext.RouteData;
            return handler;
        }
    }

    public class PostCustomFormDataToFlowHandler : IHttpHandler
    {
        public RouteData RouteData { get; set; }
        public void ProcessRequest(HttpContext context)
        {
            // HttpRequest's indexer searches the query string, form, cookies and server variables,
            // so these values can come from any of them. The first missing one throws a
            // BusinessRuleException naming it.
            string flowTrackingId = context.Request["flowTrackingId"];
            string stepTrackingId = context.Request["stepTrackingId"];
            string outcomePath = context.Request["OutcomePath"];

            if (string.IsNullOrEmpty(flowTrackingId))
            {
                throw new BusinessRuleException("The required parameter 'flowTrackingId' has not been specified. Please call this Url with the following parameters: flowTrackingId, stepTrackingId, & outcomePath");
            }
            if (string.IsNullOrEmpty(stepTrackingId))
            {
                throw new BusinessRuleException("The required parameter 'stepTrackingId' has not been specified. Please call this Url with the following parameters: flowTrackingId, stepTrackingId, & outcomePath");
            }
            if (string.IsNullOrEmpty(outcomePath))
            {
                throw new BusinessRuleException("The required parameter 'outcomePath' has not been specified. Please call this Url with the following parameters: flowTrackingId, stepTrackingId, & outcomePath");
            }

            // Query-string pairs are added before form pairs, so a key present in both is sent
            // twice, and the tracking ids and outcome path are included as ordinary pairs too. A
            // key repeated within one collection arrives as a single comma-joined value.
            List<DataPair> formData = new List<DataPair>();

            foreach (string key in context.Request.QueryString.AllKeys)
            {
                formData.Add(new DataPair(key, context.Request.QueryString[key]));
            }
            foreach (string key in context.Request.Form.AllKeys)
            {
                formData.Add(new DataPair(key, context.Request.Form[key]));
            }

            CustomFormBaseServiceClient formService = new CustomFormBaseServiceClient();
            // The step is completed as the current user, and the returned instruction picks the
            // response branch below.
            FlowExecutionStateInstruction instruction = formService.CompleteStep(UserContextHolder.GetCurrentUserContext(), flowTrackingId, stepTrackingId, outcomePath, formData.ToArray());

            if (instruction is CustomFormInstruction)
            {
                CustomFormInstruction cfInstruction = instruction as CustomFormInstruction;
                // Redirect sends the client to the next custom form's own handler URL and ends the
                // response.
                context.Response.Redirect(cfInstruction.HandlerUrl);
            }
            else if (instruction is NextFormInSessionInstruction)
            {
                // The next-form URL is the base URI, the instance name, an optional preferedmode
                // segment, then both tracking ids. For example, mode m, flow F and step S give
                // base/instance/m/?FlowTrackingId=F&StepTrackingId=S.
                string redirectUrl = Helper.GetBaseUri();
                redirectUrl = redirectUrl + "/" + ServiceClientsAspNetHelper.GetCurrentInstanceName();
                if (!string.IsNullOrEmpty(context.Request.QueryString["preferedmode"]))
                {
                    redirectUrl = redirectUrl + "/" + context.Request.QueryString["preferedmode"] + "/";
                }

                NextFormInSessionInstruction nextFormInstruction = instruction as NextFormInSessionInstruction;
                string stepTrackingID = nextFormInstruction.StepTrackingId;
                string flowTrackingID = nextFormInstruction.FlowTrackingId;
                redirectUrl = string.Format("{0}?FlowTrackingId={1}&StepTrackingId={2}", redirectUrl, flowTrackingID, stepTrackingID);
                context.Response.Redirect(redirectUrl);

            }
            else if (instruction is EndFormInstruction)
            {
                string instructionJson = string.Empty;
                using (var memoryStream = new MemoryStream())
                {
                    // The serializer is declared for the base instruction type, so the runtime
                    // EndFormInstruction type must be known to that contract for WriteObject to
                    // succeed.
                    var serializer = new DataContractJsonSerializer(typeof(FlowExecutionStateInstruction));
                    serializer.WriteObject(memoryStream, instruction);
                    // Rewinding is needed because WriteObject leaves the stream position at the
                    // end; without it ReadToEnd would return an empty string.
                    memoryStream.Position = 0;

                    var sr = new StreamReader(memoryStream);
                    instructionJson = sr.ReadToEnd();
                }

                // The finished instruction is posted to RunFlowWithInstruction under the current
                // instance.
                string redirectUrl = Helper.GetBaseUri();
                redirectUrl = redirectUrl + "/" + ServiceClientsAspNetHelper.GetCurrentInstanceName();
                redirectUrl += "/H/Home/RunFlowWithInstruction";
                context.Response.ContentType = "text/html";
                StringWriter stringWriter = new StringWriter();
                stringWriter.WriteLine("<html>");
                stringWriter.WriteLine("<body>");
               
                //Note: Not able to use jquery ajax call to post as it won't save a cookie with the same site policy. 
                //Do a regular post using a hidden form instead to save the right type of cookie.
                stringWriter.WriteLine("<form method='post' action='{0}' id='myform'>", redirectUrl);
                // The JSON is attribute-encoded because it sits inside a single-quoted value
                // attribute.
                stringWriter.WriteLine("<input type='hidden' name='instruction' value='{0}'/>", HttpUtility.HtmlAttributeEncode(instructionJson));
                stringWriter.WriteLine("<div style='display:none'><input type='submit' id='submit' name='submit' value='Redirecting ....'/></div>");
                stringWriter.WriteLine("</form>");
                stringWriter.WriteLine("<script>");
                // On load, the script clicks the hidden submit button, so the browser posts the
                // form without any user action.
                stringWriter.Write("window.onload = function() { var myform = document.getElementById('submit'); myform.click(); }");
                stringWriter.WriteLine("</script>");

                stringWriter.WriteLine("</body>");
                stringWriter.WriteLine("</html>");
                context.Response.Write(stringWriter.ToString());
            }
            else if (instruction is CloseFormSessionInstruction && !string.IsNullOrEmpty(((CloseFormSessionInstruction)instruction).Url))
            {
                string url = ((CloseFormSessionInstruction)instruction).Url;
                context.Response.Redirect(url);
            }
            else
            {
                // An exception instruction is raised as a plain Exception whose message is the
                // instruction's XML, so no response body is written for it.
                if (instruction is ExceptionResultInstruction)
                {
                    throw new Exception(InstructionAsXML(instruction));
                }

                // Any other instruction is returned to the caller as XML.
                context.Response.ContentType = "application/xml";
                context.Response.Write(InstructionAsXML(instruction));
            }
        }

        /// <summary>
        /// Reported as reusable, so ASP.NET may serve further requests with the same instance.
        /// </summary>
        public bool IsReusable
        {
            get { return true; }
        }

        /// <summary>
        /// Serializes with an XmlSerializer built for the instruction's runtime type, so the fields
        /// of the derived instruction class appear in the output. The writer wraps a StringWriter
        /// whose buffer is copied out as the result, and a null instruction throws at GetType.
        /// </summary>
        public static string InstructionAsXML(FlowExecutionStateInstruction instruction)
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            using (System.IO.StringWriter myWriter = new System.IO.StringWriter())
            {
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(instruction.GetType());
                System.CodeDom.Compiler.IndentedTextWriter writer;
                writer = new System.CodeDom.Compiler.IndentedTextWriter(myWriter);
                serializer.Serialize(writer, instruction);
                result.Append(myWriter.GetStringBuilder().ToString());
            }

            return result.ToString();
        }

    }
}
