/*
 * Base for action handlers: the setters store the action, the entity id, the user context, the
 * host control and the front end the request came from, and the subclass's Execute reads these
 * fields. Each setter whose field a subclass reads must run before Execute, since nothing here
 * checks that a field is set.
 */
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;

namespace RenriZa.Actions.Handlers.Abstract
{
    using System.Web.UI;
    using DecisionsFramework.Data.ORMapper;

    public abstract class BaseCommonAction<T> : IWebEntityActionCustomUI
            where T : BaseActionType
    {
        protected  T _entityAction;
        protected string _entityId;
        protected string _entityClassName;
        protected AbstractUserContext _userContext;
        protected Control _container;
        protected ActionFrom _actionFrom;

        public abstract void Execute();

        public virtual void SetEntityAction(BaseActionType action)
        {
            // The cast throws InvalidCastException when the action given is not of the handler's
            // type T.
            _entityAction = (T)action;
        }

        public virtual void SetEntityID(string entityId)
        {
            _entityId = entityId;
        }

        public virtual void SetUserContext(AbstractUserContext userContext)
        {
            _userContext = userContext;
        }

        public void SetContainer(Control container)
        {
            _container = container;
        }

        public virtual void SetActionFrom(ActionFrom actionFrom)
        {
            _actionFrom = actionFrom;
        }
    }
}
