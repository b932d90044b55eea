/*
 * Sends the browser to the action's URL. When the URL is null or empty it redirects to the folder
 * list instead, and that redirect ends the response before the second Redirect is reached.
 */
using System;

using System.Web;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using RenriZa.Actions.Handlers.Abstract;
using RenriZa.Actions.UI.Concrete;

namespace RenriZa.Actions.Handlers.Concrete
{
    public class OpenUrlActionHandler : BaseCommonAction<OpenUrlAction>
    {
        public override void Execute()
        {
            string url = _entityAction.Url;
            if (String.IsNullOrEmpty(url))
                HttpContext.Current.Response.Redirect("~/IPhone/Folders.aspx");
            HttpContext.Current.Response.Redirect(url, true);
        }
    }
}
