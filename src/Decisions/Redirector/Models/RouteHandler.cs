/*
 * Maps routed requests to a handler: RouteHandlerService returns a new RouteHandler for every
 * request, and that handler's IsReusable stays false because nothing assigns it.
 */
using System.Web;
using System.Web.Routing;

namespace Decisions.Redirector.Models
{
    public class RouteHandlerService : IRouteHandler
    {
        public IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            return new RouteHandler();
        }
    }

    public class RouteHandler : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
        }

        public bool IsReusable
        {
            get; private set;
        }
    }
}
