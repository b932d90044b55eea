/*
 * Streams a file produced by a server-side download action back to the browser as an attachment.
 * The action's unique name and the entity id come from the query string; if either is missing, a
 * plain message is written and nothing is fetched. The file is fetched for the current user
 * through one lazily created, shared service client and converted by FileDataHelper. It is then
 * written with a MIME type looked up from its extension, plus length and Content-Disposition
 * headers. Any exception becomes a 500 with a fixed message.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Services;
using RenriZa.Code;
using RenriZa.Helpers;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;


namespace RenriZa {
    [System.Web.Services.WebServiceAttribute(Namespace = "http://tempuri.org/")]
    [System.Web.Services.WebServiceBindingAttribute(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class GetFile : IHttpHandler  {
        public const string ENTITY_ID = "EntityID";
        public const string ACTION_UNIQUE_NAME = "ActionUniqueName";

        private static CommonActionServiceClient commonActionService;
        public static CommonActionServiceClient CommonActionService
        {
            get
            {
                // Created on first use and then shared by every request that reads this static
                // property.
                if (commonActionService == null)
                    commonActionService = new CommonActionServiceClient();
                return commonActionService;
            }
        }


        public void ProcessRequest(HttpContext context)
        {
            try
            {
                ServiceClientsAspNetHelper.Setup();
                string actionUniqueName = context.Request.QueryString[ACTION_UNIQUE_NAME];
                string entityId = context.Request.QueryString[ENTITY_ID];
                if (string.IsNullOrEmpty(actionUniqueName) || string.IsNullOrEmpty(entityId))
                {
                    context.Response.Write("Query params are not valid.");
                    return;
                }
                AbstractUserContext userContext = UserContextHolder.GetCurrentUserContext();
                var data = CommonActionService.ProcessDownloadFileAction(userContext, actionUniqueName, entityId);
                FileDataHelper.ConvertToClient(data);
                context.Response.Clear();
                // The extension without its dot is the lookup key, e.g. "report.pdf" gives "pdf";
                // when the table has no such key, no ContentType is set and the response keeps its
                // default.
                string extension = Path.GetExtension(data.FileName).TrimStart('.');
                if (MimeTypesHolder.MimeTypes.ContainsKey(extension))
                {
                    context.Response.ContentType = MimeTypesHolder.MimeTypes[extension];
                }
                // The length is the byte count of the converted contents, which are written in
                // full just below.
                context.Response.AppendHeader("Content-Length", data.Contents.Length.ToString());
                context.Response.AddHeader("Content-Disposition", "attachment; filename=" + data.FileName);

                context.Response.OutputStream.Write(data.Contents, 0, data.Contents.Length);
                context.Response.Flush();
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client learns only that the file could not be downloaded, not why.
                context.Response.StatusCode = 500;
                context.Response.Write("The file could not be downloaded.");
            }
            finally
            {
                
            }
            
            
        }

        public bool IsReusable
        {
            get
            {
                return true;
            }
        }

    }   
}
