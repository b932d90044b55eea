/*
 * Lets the user pick an entity for a SelectEntityAction. The dialog is filled with the folder tree
 * fetched from the folders repository. On accept, the picked item is passed to the actions
 * repository's PickEntity with the action's unique name and the entity id.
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
    public class SelectEntityActionHandler : BasicGetDataActionHandler<SelectEntityAction, SelectEntityActionDialogUserControl>
    {
        protected override void BeforeShowDialog(AbstractUserContext userContext, string entityID, SelectEntityActionDialogUserControl dialog, SelectEntityAction action)
        {
            // String.Empty is passed as the current path when the tree is requested.
            dialog.SetupDialog(Repositories.RepositoryFactory.GetInstance().FoldersRepository().GetFolderTree(userContext, String.Empty));
        }

        protected override void AfterAcceptDialog(AbstractUserContext userContext, string entityID, SelectEntityActionDialogUserControl dialog, SelectEntityAction action)
        {
            Repositories.RepositoryFactory.GetInstance().ActionsRepository().PickEntity(_userContext, _entityAction.ActionUniqueName, _entityId, dialog.GetPickedFolder());
        }
    }
}
