/*
 * Route handler that gives each routed request a new PostDataToFlowHandler carrying the request's
 * route data, from which that handler reads the flow path.
 */
using System;
using System.Web;
using System.Web.Routing;

namespace RenriZa
{
    public class RoutePostDataToFlow : IRouteHandler
    {
        public IHttpHandler GetHttpHandler(RequestContext requestContext)
        {

            IHttpHandler handler = Activator.CreateInstance(typeof(PostDataToFlowHandler)) as IHttpHandler;

            if (handler is PostDataToFlowHandler)
                ((PostDataToFlowHandler)handler).RouteData = requestContext.RouteData;
            return handler;

        }
    }
}
