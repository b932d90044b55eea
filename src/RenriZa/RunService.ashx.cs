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

        public void ProcessRequest(HttpContext context)
        {
            throw new NotImplementedException("RunService is joined by its own issue.");
        }

        /// <summary>Every query-string pair of the current request as a DataPair.</summary>
        public static DecisionsFramework.ServiceLayer.Services.ContextData.DataPair[] GetDataPairFromQueryString()
        {
            var query = HttpContext.Current.Request.QueryString;
            var pairs = new System.Collections.Generic.List<DecisionsFramework.ServiceLayer.Services.ContextData.DataPair>();
            foreach (string key in query.AllKeys)
                if (key != null)
                    pairs.Add(new DecisionsFramework.ServiceLayer.Services.ContextData.DataPair(key, query[key]));
            return pairs.ToArray();
        }
    }
}
