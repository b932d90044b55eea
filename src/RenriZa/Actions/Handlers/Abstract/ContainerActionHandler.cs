/*
 * Hosts an action's dialog inside the container control and writes the script that ends the
 * dialog. Execute loads the user control for type D from a path built from D's name, adds it to
 * the container, lets the subclass fill it, then calls AfterInit so subclasses can wire the
 * dialog's events. DoNavigate and DoCloseModalBox replace the whole response with a short script
 * for the front end named by _actionFrom, then end the response.
 */
using System;
using System.Web.UI;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.EntityTypes;
using DecisionsFramework.ServiceLayer.Utilities;
using RenriZa.Actions.UI.Abstract;
using RenriZa.Repositories;

namespace RenriZa.Actions.Handlers.Abstract
{
    /// <summary>Marks the handlers that show a dialog, so the portal opens them in a dialog.</summary>
    public interface IContainerActionHandler
    {
    }

    public abstract class ContainerActionHandler<A, D> : BaseCommonAction<A>, IContainerActionHandler
            where A : BaseActionType
            where D : UserControl, new ()
    {
        protected D _dialog;

        protected abstract void BeforeShowDialog(AbstractUserContext userContext, String entityID, D dialog, A action);

        public override void Execute()
        {
            // LoadControl is reached through the container's Page, so the container must already
            // sit on a page.
            if (_container.Page == null) throw new Exception("Container control should be placed on form");
            // create dialog control
            String uiControlPath = String.Format("~/App_Resource/RenriZa/{0}.ascx", typeof(D).FullName);
            // For D = RenriZa.Actions.UI.Concrete.SimpleActionDialogUserControl the path is
            // ~/App_Resource/RenriZa/RenriZa.Actions.UI.Concrete.SimpleActionDialogUserControl.ascx;
            // the .ascx must exist under that exact full type name.
            _dialog = _container.Page.LoadControl(uiControlPath) as D;
            // The as cast yields null when the .ascx declares another class, and this message then
            // names both the path and the expected type.
            if (_dialog == null) throw new Exception(String.Format("Dialog user control '{0}' has wrong type. Expecting '{1}'", uiControlPath, typeof(D).FullName));
            _container.Controls.Add(_dialog);

            // Setup happens before AfterInit, so the dialog is filled before any event handlers
            // are attached to it.
            BeforeShowDialog(_userContext, _entityId, _dialog, _entityAction);

            AfterInit();
        }

        protected virtual void AfterInit() { }

        protected void DoNavigate()
        {
            // Only the Nothing scope just closes the box; each other defined scope navigates to
            // the entity, and an undefined value throws.
            switch (_entityAction.RefreshScope)
            {
                case ActionRefreshScope.Nothing:
                    DoCloseModalBox();
                    break;
                case ActionRefreshScope.Frame:
                    DoNavigateToEntity();
                    break;
                case ActionRefreshScope.MainWindow:
                    DoNavigateToEntity();
                    break;
                case ActionRefreshScope.ModalBox:
                    DoNavigateToEntity();
                    break;
                case ActionRefreshScope.Popup:
                    DoNavigateToEntity();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void DoNavigateToEntity()
        {
            var httpContext = System.Web.HttpContext.Current;
            // When the path is empty the request is redirected to the folder list; Redirect ends
            // the response by default, so no script below is written.
            string path = RepositoryFactory.GetInstance().ActionsRepository().GetPathOfEntity(_userContext, _entityId).Trim();
            var response = httpContext.Response;
            if (String.IsNullOrEmpty(path))
                response.Redirect("~/IPhone/Folders.aspx");
            response.Clear();
            // Each front end gets its own script: the mobile one goes to the entity's page, the
            // console closes its popup and reloads the parent window.
            if (_actionFrom == ActionFrom.Iphone)
            {
                // With application root R and path P the page goes to R + "IPhone/" + P;
                // JavaScriptStringEncode escapes quotes and backslashes so P stays inside the
                // single-quoted literal.
                response.Write(String.Format("<script type='text/javascript'>DECISIONS.dialog_boxes.hideActiveModalBox();top.window.location='{0}IPhone/{1}';</script>", RequestHelper.GetAppAbsoluteRoot(httpContext.Request), System.Web.HttpUtility.JavaScriptStringEncode(path)));
            }
            else if (_actionFrom == ActionFrom.Cms)
            {
                response.Write("<script type='text/javascript'>window.parent.FboxClose();</script>");
            }
            // End stops the rest of the page from rendering after the script; if _actionFrom
            // matches neither value, the body stays empty.
            response.End();
        }

        protected void DoCloseModalBox()
        {
            var httpContext = System.Web.HttpContext.Current;
            var response = httpContext.Response;
            // Clearing first leaves the script as the only content of the response.
            response.Clear();
            
            if (_actionFrom == ActionFrom.Iphone)
            {
                response.Write("<script type='text/javascript'>DECISIONS.dialog_boxes.hideActiveModalBox();</script>");
            }
            else if (_actionFrom == ActionFrom.Cms)
            {
                response.Write("<script type='text/javascript'>window.parent.CancleCloseFacebox();</script>");
            }
            response.End();
        }
    }
}
