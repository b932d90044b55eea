/*
 * Maps vanity URLs of the form ~/flows/{alias} to the flow runner. The route looks up the flow id
 * for the alias, records it with related flags in the request's Items, and hands off to a handler
 * that instantiates the Designer page. Requests of any other shape return null, so other routes
 * can match them.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Compilation;
using System.Web.Routing;
using System.Web.UI;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using RenriZa.Code;

namespace RenriZa.Vanity {
    /// <summary>
    /// A route is determined by setting the HttpContext in GetRouteData.
    /// This is the only place where you have access to the actual URL being routed so it 
    /// contains all the logic in identifying the RouteData.
    /// </summary>
    class FlowVanityUrlRoute : Route {
        readonly Log log = new Log(typeof(FlowVanityUrlRoute));
        /// <summary>
        /// No URL pattern or handler is given to the base Route, because GetRouteData does all the
        /// matching itself.
        /// </summary>
        public FlowVanityUrlRoute() : base(null, null) { }
        public override RouteData GetRouteData(HttpContextBase httpContext) {
            string requestPath = httpContext.Request.AppRelativeCurrentExecutionFilePath;
            const string prefix = "~/flows/";
            // The prefix test ignores case, but the alias keeps its original case:
            // "~/Flows/MyFlow" yields "MyFlow".
            if (!requestPath.ToLower().StartsWith(prefix))
                return null;

            string flowAlias = requestPath.Remove(0, prefix.Length);
            // A bare "~/flows/" and nested paths such as "~/flows/a/b" are not treated as aliases.
            if (flowAlias.Length == 0 || flowAlias.Contains('/'))
                return null;

            var configurationStorageServiceClient = new ConfigurationStorageServiceClient();
            string flowId;
            try {
                flowId = configurationStorageServiceClient.GetFlowIdByAlias(UserContextHolder.GetCurrentUserContext(), flowAlias);
            }
            catch (Exception ex) {
                log.LogError(
                    null,
                    ex, 
                    string.Format("error getting flow id from flow alias '{0}'", flowAlias)
                );
                // A failed lookup is logged and rethrown, wrapped with the alias. An empty id is
                // also an error, so a matching path never falls through to other routes.
                throw new Exception(string.Format("error getting flow id from flow alias '{0}'", flowAlias), ex);
            }
            if (string.IsNullOrEmpty(flowId))
                throw new Exception(string.Format("There is no flow with alias '{0}'", flowAlias));

            // Items.Add throws on a key that is already present, so these keys must not be set yet
            // for this request. The handler's page runs in the same request and shares these
            // Items.
            httpContext.Items.Add("elementType", "flow");
            httpContext.Items.Add("action", "run");
            httpContext.Items.Add("flowId", flowId);
            httpContext.Items.Add("flowAlias", flowAlias);
            return new RouteData(this, new RunFlowRoutingHandler());
        }
    }

    class RunFlowRoutingHandler : IRouteHandler {
        private Log log = new Log(typeof(RunFlowRoutingHandler));
        public IHttpHandler GetHttpHandler(RequestContext requestContext) {
            try {
                // The cast yields null if the compiled page is not a Page. Build failures are
                // logged and rethrown unchanged.
                return BuildManager.CreateInstanceFromVirtualPath("~/SLUI/Designer.aspx", typeof(Page)) as Page;
            }
            catch (Exception ex) {
                log.LogError(null, ex, "error instanciating aspx page Designer.aspx");
                throw;
            }
        }
    }
}
