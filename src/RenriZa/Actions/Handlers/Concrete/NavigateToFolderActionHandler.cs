/*
 * Sends the browser to the folder the action points at. It looks up the path of the action's
 * FolderId rather than the current entity. An empty path redirects to the folder list; otherwise a
 * script sets window.location, and the response ends.
 */
using System;

using System.Web;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using RenriZa.Actions.Handlers.Abstract;

namespace RenriZa.Actions.Handlers.Concrete
{
    public class NavigateToFolderActionHandler : BaseCommonAction<NavigateToFolderAction>
    {
        public override void Execute()
        {
            HttpContext httpContext = HttpContext.Current;
            string path = Repositories.RepositoryFactory.GetInstance().ActionsRepository().GetPathOfEntity(_userContext, _entityAction.FolderId).Trim();
            HttpResponse response = httpContext.Response;
            if (String.IsNullOrEmpty(path))
                response.Redirect("~/IPhone/Folders.aspx");
            response.Clear();
            // The target is relative to the current page, so path P leads to ../IPhone/P.
            response.Write(String.Format("<script type='text/javascript'>window.location='../IPhone/{0}';</script>", HttpUtility.JavaScriptStringEncode(path)));
            response.End();
        }
    }
}
