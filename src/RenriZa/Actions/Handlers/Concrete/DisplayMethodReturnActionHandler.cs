/*
 * Shows, in an information dialog with a Close button label, the text the actions repository
 * returns for this action on the current entity.
 */
using RenriZa.Actions.UI.Concrete;
using RenriZa.Repositories;
using DecisionsFramework.ServiceLayer.Actions.Common;


namespace RenriZa.Actions.Handlers.Concrete
{
    public class DisplayMethodReturnActionHandler : RenriZa.Actions.Handlers.Abstract.ShowInformationDataActionHandler<DisplayMethodReturnAction, DisplayMethodReturnActionDialogUserControl>
    {   
        protected override void BeforeShowDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, DisplayMethodReturnActionDialogUserControl dialog, DisplayMethodReturnAction action)
        {
            string result = null;

            // The repository call runs before the dialog is set up, so its text is ready to pass
            // as the fourth dialog argument. The title and label are left empty.
            result = RepositoryFactory.GetInstance().ActionsRepository().ProcessDisplayMethodReturnAction(this._userContext, this._entityAction.ActionUniqueName, this._entityId);
            
            dialog.SetupDialog("", "","Close", result.ToString());
        }
    }
}
