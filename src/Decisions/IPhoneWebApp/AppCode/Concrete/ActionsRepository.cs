using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Utilities;

using Decisions.IPhoneWebApp.AppCode.Abstract;

namespace Decisions.IPhoneWebApp.AppCode.Concrete
{
    public class ActionsRepository : IActionsRepository
    {
        private readonly FolderServiceClient _accountServiceClient;
        public ActionsRepository()
        {
            _accountServiceClient = new FolderServiceClient();
        }

        public BaseActionType GetActionInfo(AbstractUserContext context, string actionUniqueId)
        {
            return _accountServiceClient.GetActionByUniqueName(context, actionUniqueId);
        }

    }
}
