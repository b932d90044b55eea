/*
 * Shows browse data for the current entity. The repository is first queried for a ResultData keyed
 * by the action's unique name and the entity ID. The dialog then receives that data together with
 * the action name, the user context, the action and the entity ID.
 */
using RenriZa.Actions.UI.Concrete;
using DecisionsFramework.ServiceLayer.Actions.Common;
using RenriZa.Actions.Handlers.Abstract;
using RenriZa.Repositories;
using DecisionsFramework.Design.Report.Service.Comunication;


namespace RenriZa.Actions.Handlers.Concrete
{
    public class EntityBrowseActionHandler : ShowInformationDataActionHandler<EntityBrowseAction, EntityBrowseActionDialogUserControl>
    {
        protected override void BeforeShowDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, EntityBrowseActionDialogUserControl dialog, EntityBrowseAction action)
        {
            ResultData data = RepositoryFactory.GetInstance().ActionsRepository().GetEntityBrowseData(this._userContext, this._entityAction.ActionUniqueName, _entityId);

            dialog.SetupDialog(this._entityAction.Name, this._userContext, this._entityAction, data, this._entityId);
        }
    }
}
