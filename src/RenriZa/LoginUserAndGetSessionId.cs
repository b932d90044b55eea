/*
 * Exposes a route whose handler logs a user in from the userId query-string value and the posted
 * password form field, then writes the resulting session value back as plain text. The route
 * handler creates a fresh handler for each request, matching IsReusable false. A failed login is
 * not caught here and surfaces as an exception.
 */
using System;
using System.Web;
using System.Web.Routing;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using DecisionsFramework.ServiceLayer.Utilities;
using RenriZa.Code;


namespace RenriZa
{
    public class RouteLoginUserAndGetSessionId : IRouteHandler
    {
        #region Implementation of IRouteHandler

        public IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            return Activator.CreateInstance(typeof(LoginUserAndGetSessionId)) as IHttpHandler;
        }

        #endregion
    }

    public class LoginUserAndGetSessionId : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            ServiceClientsAspNetHelper.Setup();
            
            String userId = context.Request.QueryString["userId"];
            String password = context.Request.Form["password"];

            AbstractUserContext userContext = new PasswordCredentialsUserContext()
                                                  {UserID = userId, Password = password};
            var sessionUserContext = new AccountServiceClient().LoginUser(userContext);
            context.Response.ContentType = "text/plain";
            context.Response.Write(sessionUserContext.SessionValue);
        }

        public bool IsReusable
        {
            get { return false; }
        }
    }
}
