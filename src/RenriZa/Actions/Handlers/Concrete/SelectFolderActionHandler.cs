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
    /// <summary>
    /// Lets the user pick a folder for a SelectFolderAction. The dialog is filled with the folder
    /// tree from the folders repository. On accept, the picked folder goes to the actions
    /// repository's PickFolder with the action's unique name and the entity id.
    /// </summary>
    public class SelectFolderActionHandler : BasicGetDataActionHandler<SelectFolderAction, SelectFolderActionDialogUserControl>
    {
        protected override void BeforeShowDialog(AbstractUserContext userContext, string entityID, SelectFolderActionDialogUserControl dialog, SelectFolderAction action)
        {
            // String.Empty is passed as the current path when the tree is requested.
            dialog.SetupDialog(Repositories.RepositoryFactory.GetInstance().FoldersRepository().GetFolderTree(userContext, String.Empty));
        }

        protected override void AfterAcceptDialog(AbstractUserContext userContext, string entityID, SelectFolderActionDialogUserControl dialog, SelectFolderAction action)
        {
            Repositories.RepositoryFactory.GetInstance().ActionsRepository().PickFolder(_userContext, _entityAction.ActionUniqueName, _entityId, dialog.GetPickedFolder());
        }
    }
}
