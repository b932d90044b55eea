/*
 * Drives an approve/reject prompt for an entity action by overriding three hooks of
 * BasicGetDataActionHandler. Before display, the dialog is labelled from the action's title,
 * label, two button captions and three note flags. Accepting the dialog records an approval and
 * cancelling it records a rejection. Both repository calls take the user context, the action's
 * unique name, the entity id and the notes typed in the dialog.
 */
using System;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Actions.Common;
using RenriZa.Repositories;
using DecisionsFramework.ServiceLayer.Actions;
using RenriZa.Actions.UI.Concrete;

namespace RenriZa.Actions.Handlers.Concrete
{
    public class ApproveRejectActionHandler : Abstract.BasicGetDataActionHandler<ApproveRejectAction, ApproveRejectActionDialogUserControl>
    {
        /// <summary>
        /// The values come from the inherited _entityAction field, not the action parameter, and
        /// are passed to the dialog unchanged.
        /// </summary>
        protected override void BeforeShowDialog(AbstractUserContext userContext, String entityID, ApproveRejectActionDialogUserControl dialog, ApproveRejectAction action )
        {
            dialog.SetupDialog(_entityAction.Title, _entityAction.Label, _entityAction.ApproveButtonLabel, _entityAction.RejectButtonLabel, _entityAction.AskForNotes, _entityAction.RequireApproveNotes, _entityAction.RequireRejectNotes);
        }

        protected override void AfterAcceptDialog(AbstractUserContext userContext, String entityID, ApproveRejectActionDialogUserControl dialog, ApproveRejectAction action )
        {
            // Context, action name and entity id are read from inherited fields rather than from
            // this method's parameters.
            RepositoryFactory.GetInstance().ActionsRepository().ProcessApproveAction(_userContext, _entityAction.ActionUniqueName, _entityId, dialog.Notes);
        }
        protected override void AfterCancelDialog(AbstractUserContext userContext, String entityID, ApproveRejectActionDialogUserControl dialog, ApproveRejectAction action )
        {
            // Cancelling is the reject path here, so closing the dialog this way still writes a
            // rejection to the repository.
            RepositoryFactory.GetInstance().ActionsRepository().ProcessRejectAction(_userContext, _entityAction.ActionUniqueName, _entityId, _dialog.Notes);
        }
    }
}
