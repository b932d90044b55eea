/*
 * Starts a flow from an incoming HTTP request and writes the flow's first result to the response.
 * The flow is named by a FlowAlias or FlowId query value, or else by the folder/name path in the
 * route's symbol value, so RouteData must be assigned before ProcessRequest runs. The client
 * address, raw URL, query pairs and, for POST, the raw body are passed to the flow.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Routing;
using System.Xml.Serialization;
using DecisionsFramework;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Service.Execution;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using RenriZa.Code;
using RenriZa.ServerConfiguration;

namespace RenriZa
{
    public class PostDataToFlowHandler : IHttpHandler
    {
        public RouteData RouteData { get; set; }
        public bool IsReusable {
            get
            {
                return false;
            }
            
        }

        public void ProcessRequest(HttpContext context)
        {
            ServiceClientsAspNetHelper.Setup();

            string flowPath = RouteData.Values["symbol"]?.ToString(); //Path: Folder/FlowName
            string folderName = null;
            string flowName = null;
            string flowID = null;
            string flowAlias = null;
            
            if (flowPath != null)
            {
                // The folder is everything before the last slash and the name everything after it:
                // Sales/Orders/Approve gives folder Sales/Orders and name Approve. With no slash,
                // the folder is empty and the name is the whole path.
                folderName = flowPath.Substring(0, Math.Max(0, flowPath.LastIndexOf("/", StringComparison.Ordinal)));
                flowName = flowPath.Substring(flowPath.LastIndexOf("/", StringComparison.Ordinal)+1);
            }

            if(context.Request.QueryString["FlowId"] != null)
                flowID = context.Request.QueryString["FlowId"];
            
            // FlowAlias is looked up after FlowId and replaces it, so an alias wins when both are
            // given.
            if (context.Request.QueryString["FlowAlias"] != null)
            {
                flowAlias = context.Request.QueryString["FlowAlias"];
                flowID = Helper.GetFlowIdByAlias(flowAlias);
            }
            
            HttpPostData postData = new HttpPostData();
            postData.UserHostAddress = context.Request.UserHostAddress;
            postData.UserHostName = context.Request.UserHostName;
            postData.RawUrl = context.Request.RawUrl;

            ServerConfiguration.ServerConfiguration serverConfiguration = ServerConfigurationClient.GetServerConfiguration(true, true);
            bool multiInstanceMode = serverConfiguration.IsMultiInstances;

            List<DataPair> list = new List<DataPair>();
            foreach (string key in context.Request.QueryString.AllKeys)
            {
                // In multi-instance mode InstanceName is dropped, matched without regard to case.
                if (multiInstanceMode && string.Equals(key, "InstanceName", StringComparison.InvariantCultureIgnoreCase))
                {
                    continue;
                }
                list.Add(new DataPair(key, context.Request.QueryString[key]));
            }

            postData.QueryString = list.ToArray();
            postData.WasPost = context.Request.RequestType == "POST";

            // The body is read only for POST, and it is read in full as text.
            if (postData.WasPost)
            {
                using (StreamReader reader = new StreamReader(context.Request.InputStream))
                {
                    postData.PayloadData = reader.ReadToEnd();
                }
            }
            FlowExecutionStateInstruction instruction = null;
            // A non-empty id starts the flow by id. Otherwise folder and name are used, and both
            // are null when the route has no symbol.
            if (!string.IsNullOrEmpty(flowID))
            {
                instruction = ServicesHolder.FlowExecutionServiceClient.StartFlowWithIdAndPostData(flowID, postData);
            }
            else
            {
                instruction = ServicesHolder.FlowExecutionServiceClient.StartFlowWithPostData(folderName, flowName, postData);
            }

            // Only a completed flow with at least one result writes a body, and only its first
            // result: a byte array is written raw, any other value as text. Every other
            // instruction leaves the response empty.
            if (instruction is FlowCompletedInstruction)
            {
                FlowCompletedInstruction fci = instruction as FlowCompletedInstruction;
                if (fci.ResultData != null && fci.ResultData.Length > 0)
                {
                    if (fci.ResultData[0].OutputValue is byte[])
                    {
                        context.Response.BinaryWrite((byte[])fci.ResultData[0].OutputValue);
                    }
                    else
                    {
                        context.Response.Write(fci.ResultData[0].OutputValue);
                    }
                }
            }
        }
    }
}
