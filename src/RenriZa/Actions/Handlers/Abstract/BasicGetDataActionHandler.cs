/*
 * Adds an accept/cancel flow to the dialog-hosting handler. Once the base Execute has loaded and
 * set up the dialog, AfterInit subscribes to its OnAccept and OnCancel events. Accept runs the
 * subclass's AfterAcceptDialog and then DoNavigate, which answers according to the action's
 * refresh scope. Cancel runs the optional AfterCancelDialog hook and then closes the modal box.
 */
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;
using RenriZa.Actions.UI.Abstract;

namespace RenriZa.Actions.Handlers.Abstract
{
    public abstract class BasicGetDataActionHandler<A, D> : ContainerActionHandler<A, D>
        where A : BaseActionType
        where D : OkCancelDialogUserControl, new()
    {
        private static DecisionsFramework.Log log = new DecisionsFramework.Log("BasicGetDataActionHandler");

        protected abstract void AfterAcceptDialog(AbstractUserContext userContext, string entityID, D dialog, A action);

        protected virtual void AfterCancelDialog(AbstractUserContext userContext, string entityID, D dialog, A action) { }

        protected override void AfterInit()
        {
            _dialog.OnAccept += okCancelDialogUserControl_OnAccept;
            _dialog.OnCancel += okCancelDialogUserControl_OnCancel;
        }

        void okCancelDialogUserControl_OnAccept()
        {
            // The subclass does its work before navigation, because DoNavigate ends the response
            // and nothing after it would run.
            AfterAcceptDialog(_userContext, _entityId, _dialog, _entityAction);
            DoNavigate();
        }

        void okCancelDialogUserControl_OnCancel()
        {
            AfterCancelDialog(_userContext, _entityId, _dialog, _entityAction);
            DoCloseModalBox();
        }
    }
}
