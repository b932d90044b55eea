/*
 * Handles dialogs that only show information. AfterInit subscribes to the dialog's OnClose event,
 * and closing the dialog runs DoNavigate, which acts according to the action's refresh scope.
 */
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;
using RenriZa.Actions.UI.Abstract;

namespace RenriZa.Actions.Handlers.Abstract
{
    public abstract class ShowInformationDataActionHandler<A, D> : ContainerActionHandler<A, D>
        where A : BaseActionType
        where D : ShowInformationDialogUserControl, new()
    {
        private static DecisionsFramework.Log log = new DecisionsFramework.Log("BasicGetDataActionHandler");

        protected override void AfterInit()
        {
            _dialog.OnClose += dialog_OnClose;
        }

        void dialog_OnClose()
        {
            DoNavigate();
        }
    }
}
