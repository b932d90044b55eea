using System;
using System.Web;
using System.Web.Routing;

namespace RenriZa {

    public class RouteRunService : IRouteHandler
    {
        public System.Web.IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            IHttpHandler handler = Activator.CreateInstance(typeof(RunService)) as IHttpHandler;
            if (handler is RunService)
                ((RunService)handler).RouteData = requestContext.RouteData;
            return handler;
        }
   }
}
