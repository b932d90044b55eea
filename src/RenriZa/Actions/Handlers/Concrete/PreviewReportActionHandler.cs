/*
 * Opens the report preview page for the current entity. It first checks that an action is set and
 * that the container sits on a page, then redirects, which ends the response.
 */
using System;

using System.Web;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Utilities;
using RenriZa.Actions.Handlers.Abstract;
using RenriZa.Actions.UI.Concrete;

namespace RenriZa.Actions.Handlers.Concrete
{
    class PreviewReportActionHandler : BaseCommonAction<PreviewReportAction>
    {
        public override void Execute()
        {
            if (_entityAction == null) throw new ArgumentNullException("entityAction");
            if (_container.Page == null) throw new Exception("Container control should be placed on form");

            HttpContext httpContext = HttpContext.Current;
            HttpResponse response = httpContext.Response;
            // The relative URL carries the entity id in the query, so entity id 42 gives
            // ReportPreview.aspx?entityID=42.
            response.Redirect(string.Format("ReportPreview.aspx?entityID={0}", _entityId));
        }
    }
}
