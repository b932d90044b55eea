/*
 * Extension helpers for MVC views and Web Forms pages that build URLs inside the current user's
 * instance, read and write route values, read a boolean query flag and fetch the configured
 * service-fetcher URL. The HtmlHelper and Page overloads only take the HttpContextBase from their
 * host and forward it to the two context-based builders. Those builders resolve the user from the
 * request cookies through Helper and ask LocalDecisionsSystemServiceClient for the instance URL
 * segment, so every URL built here depends on that cookie.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using System.Web.Routing;
using RenriZa.ServerConfiguration;
using DecisionsFramework;
using DecisionsFramework.Design;
using DecisionsFramework.Design.ConfigurationStorage.Identification;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.LocalDecisionsSystem;
using DecisionsFramework.ServiceLayer.Services.Security;
using DecisionsFramework.ServiceLayer.Utilities;
using System.Web.UI;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.ServiceInformation;
using DecisionsFramework.ServiceLayer.Services.ServiceManagement;
using RenriZa;

namespace Decisions.Web
{
    public static class HtmlHelperExtensions
    {
        public static string MakeInstancePortalUrl(this HtmlHelper html, string relativePath)
        {
            return MakeInstancePortalUrl( html.ViewContext.HttpContext, relativePath );
        }

        public static string MakeInstanceUrl( this HtmlHelper html, string relativePath )
        {
            return MakeInstanceUrl( html.ViewContext.HttpContext, relativePath );
        }

        public static string MakeInstancePortalUrl( this Page pageControl, string relativePath )
        {
            return MakeInstancePortalUrl( pageControl.Request.RequestContext.HttpContext, relativePath );
        }

        public static string MakeInstanceUrl( this Page pageControl, string relativePath )
        {
            return MakeInstanceUrl( pageControl.Request.RequestContext.HttpContext, relativePath );
        }

        /// <summary>
        /// Resolves the user from cookies on every call, so each generated URL costs one service
        /// call.
        /// </summary>
        public static string MakeInstancePortalUrl( HttpContextBase context, String relativePath )
        {
            System.Web.HttpContext httpContext = context.ApplicationInstance.Context;
            AbstractUserContext secureContext = Helper.GetUserContextFromCookie( httpContext.Request.Cookies );
            var url = new LocalDecisionsSystemServiceClient().GetDecisionsSystemUrl( secureContext );

            // relativePath is appended as given, so it needs its own leading slash:
            // ApplicationPath "/app", instance segment "Inst" and "/Home" give
            // "/app/Inst/HUI/Home".
            return String.Concat( context.Request.ApplicationPath, "/", url, "/", "HUI", relativePath );
        }

        public static string MakeInstanceUrl(HttpContextBase context, String relativePath )
        {
            System.Web.HttpContext httpContext = context.ApplicationInstance.Context;
            AbstractUserContext secureContext = Helper.GetUserContextFromCookie( httpContext.Request.Cookies );
            var url = new LocalDecisionsSystemServiceClient().GetDecisionsSystemUrl( secureContext );

            // Same as the portal URL without the "HUI" segment: "/app", "Inst" and "/Home" give
            // "/app/Inst/Home".
            return String.Concat( context.Request.ApplicationPath, "/", url, relativePath );
        }

        public static void SetRouteData( this HtmlHelper html, string data ,string routeKeyName)
        {
            RouteValueDictionary routeValue = html.ViewContext.RouteData.Values;
            // A null value leaves any existing route value in place; an empty string still
            // overwrites it.
            if (data != null )
                routeValue[routeKeyName] = data;
        }

        public static string GetRouteDataAllValues( this HtmlHelper html )
        {
// Joins every route value as key:value with slashes, e.g. controller Home and action Index give
// "controller:Home/action:Index", in the dictionary's enumeration order.
return String.Join( "/" , html.ViewContext.RouteData.Values.Keys.Select( ex => ex + ":" + html.ViewContext.RouteData.Values[ex] ).ToArray() );
        }

        public static void SetRouteData( this HtmlHelper html, string data )
        {
            // Writes to the route key "data".
            SetRouteData( html, data, "data" );
        }

        public static String GetServiceFetcherUrl()
        {
            ServerConfiguration.ServerConfiguration config = ServerConfigurationClient.GetConfiguration();
            // Returns an empty string when the configuration has no such key.
            if (config.ConfigSettings.ContainsKey( Constants.SERVICE_FETCHER_URL_KEY ))
                return config.ConfigSettings[Constants.SERVICE_FETCHER_URL_KEY];

            return "";
        }

        /// <summary>
        /// Reads the query string, not route data: a missing key gives false, "true" or "False"
        /// parse in any case, and other text such as "1" makes Convert.ToBoolean throw
        /// FormatException.
        /// </summary>
        public static bool GetRouteDataKeyAsBool( this HtmlHelper html, string key )
        {
            if( html.ViewContext.HttpContext.Request.QueryString[key] == null )
                return false;

            return Convert.ToBoolean( html.ViewContext.HttpContext.Request.QueryString[key] );
        }
    }
}
