/*
 * Looks up a single action definition by its unique identifier for a given user context, using one
 * folder service client created per repository instance.
 */
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Utilities;

using Decisions.IPhoneWebApp.AppCode.Abstract;

namespace Decisions.IPhoneWebApp.AppCode.Concrete
{
    public class ActionsRepository : IActionsRepository
    {
        private readonly FolderServiceClient _folderServiceClient;
        public ActionsRepository()
        {
            _folderServiceClient = new FolderServiceClient();
        }

        /// <summary>
        /// Passes the identifier straight through as the action's unique name and returns the
        /// folder service's result unchanged.
        /// </summary>
        public BaseActionType GetActionInfo(AbstractUserContext context, string actionUniqueId)
        {
            return _folderServiceClient.GetActionByUniqueName(context, actionUniqueId);
        }

    }
}
