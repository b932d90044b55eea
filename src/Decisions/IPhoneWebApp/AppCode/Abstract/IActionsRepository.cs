using DecisionsFramework.ServiceLayer.Utilities;

namespace Decisions.IPhoneWebApp.AppCode.Abstract
{
    using DecisionsFramework.ServiceLayer.Actions;

    /// <summary>
    /// Contract for reading action details by their unique id.
    /// </summary>
    public interface IActionsRepository
    {
        /// <summary>
        /// Gets the action info.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="actionUniqueId">The action unique id.</param>
        /// <returns></returns>
        BaseActionType GetActionInfo(AbstractUserContext context, string actionUniqueId);
    }
}
