/*
 * Defines the setters through which a caller hands an action handler its action, entity id, user
 * context and originating front end.
 */
namespace RenriZa.Actions
{
    using DecisionsFramework.ServiceLayer.Actions;
    using DecisionsFramework.ServiceLayer.Utilities;

    public interface IWebEntityAction
    {
        void SetEntityAction(BaseActionType action);
        void SetEntityID(string entityId);
        void SetUserContext(AbstractUserContext userContext);

        void SetActionFrom(ActionFrom actionFrom);
    }
}
