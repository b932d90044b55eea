/*
 * Routes OAuth provider callbacks to a handler that sets up the service clients, passes the full
 * callback URL to the OAuth token service, and writes a plain-text success or failure message to
 * the browser.
 */
using System.Web;
using System.Web.Routing;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Linq;
using System.Web.Configuration;
using System;
using Decisions.OAuth;
using RenriZa.Code;
using System.Collections.Generic;

namespace RenriZa
{
  public class OAuthTokenResponseRouter : IRouteHandler
  {
    public IHttpHandler GetHttpHandler(RequestContext requestContext)
    {
      return new OAuthTokenResponseHandler();
    }
  }

  public class OAuthTokenResponseHandler : IHttpHandler {

    /// <summary>
    /// Reuse is allowed because the handler keeps no per-request fields and creates its client
    /// inside ProcessRequest.
    /// </summary>
    public bool IsReusable { get { return true; } }

    public void ProcessRequest(HttpContext context)
    {
			// prepare webservice client
			ServiceClientsAspNetHelper.Setup();
      OAuthTokenServiceClient client = new OAuthTokenServiceClient();
      
      string urlOfResponse = context.Request.Url.AbsoluteUri;

      try
      {
        // The absolute URI carries the provider's query parameters, which the token service
        // processes.
        client.ProcessTokenResponse(urlOfResponse);
      } catch (Exception ex)
      {
        // The exception detail is not shown, and the early return keeps the success text from
        // being written too.
        context.Response.Write("An error occured processing the call back from an OAuth provider.  If you are seeing this message you need to contact your portal administrator.");
        return;
      }

      context.Response.Write("Token processed successfully.  You may close this window.");            
    }
  }

}
