/*
 * Route handler that creates a fresh DescribeService for each routed request and hands it the
 * request's route data, from which the handler reads its "symbol" value.
 */
using System;
using System.Web;
using System.Web.Routing;

namespace RenriZa
{
    public class RouteDescribeService : IRouteHandler
    {
        public IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            IHttpHandler handler = Activator.CreateInstance(typeof(DescribeService)) as IHttpHandler;
            DescribeService describeHandler = handler as DescribeService;
            if (describeHandler != null)
                describeHandler.RouteData = requestContext.RouteData;
            return handler;
        }
    }
}
