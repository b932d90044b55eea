/*
 * Creates an action's web form handler from its class name and hands it the user context, action,
 * entity id, container control and origin before running it. The constructor checks the action,
 * its handler definition and the container. Execute resolves the handler type only when it is
 * called.
 */
using System;
using System.Web.UI;
using RenriZa.Actions;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities;

namespace RenriZa
{
	public class WebFormActionHandlerInvoker
	{
		readonly BaseActionType _entityAction;
		readonly Control _container;
		readonly ActionFrom _actionFrom;

		readonly Log log = new Log(typeof (WebFormActionHandlerInvoker));
        
		/// <summary>
		/// Throws when the action is null, has no web form handler or no class name, or when no
		/// container is given.
		/// </summary>
		public WebFormActionHandlerInvoker(BaseActionType action, Control container, ActionFrom actionFrom)
		{
			if (action == null)
				throw new ArgumentNullException("action");
            if (action.WebFormActionHandler == null)
                throw new ArgumentException(string.Format("action '{0}' doesn't have a web form action handler", action.Name ?? ""), "action");
            if (string.IsNullOrEmpty(action.WebFormActionHandler.ClassName))
                throw new Exception("ClassName must be specified in web form action handler");

			_entityAction = action;

			if (container == null)
				throw new Exception("Container should be specified");

			_container = container;
				
			_actionFrom = actionFrom;
		}

		public void Execute(AbstractUserContext userContext, string entityID)
		{
            Type type = TypeUtilities.FindTypeByFullName(_entityAction.WebFormActionHandler.ClassName, true);

			// A type name that cannot be resolved throws here.
			if (type == null)
			  throw new Exception(string.Format("web form handler type '{0}' was not found", _entityAction.WebFormActionHandler.ClassName));

			log.LogDebug(null, "creating web form handler instance. type : '{0}'", type);
            
			// A type that does not implement IWebEntityActionCustomUI is passed over without an
			// error, and Execute then does nothing.
			if (typeof(IWebEntityActionCustomUI).IsAssignableFrom(type))
			{
				// Activator.CreateInstance needs a public parameterless constructor on the handler
				// type.
				var handler = (IWebEntityActionCustomUI)Activator.CreateInstance(type);
                
				log.LogDebug(null, "setting usercontext");
				// All the setters run before handler.Execute, so the handler already has its
				// context, target entity and container when it builds its UI.
				handler.SetUserContext(userContext);

				log.LogDebug(null, "setting action");
				handler.SetEntityAction(_entityAction);
                
				log.LogDebug(null, "setting entity");
				handler.SetEntityID(entityID);

				log.LogDebug(null, "setting entity");
				handler.SetContainer(_container);

				handler.SetActionFrom(_actionFrom);

				log.LogDebug(null, "handler is a dialog");
				handler.Execute();

			}
		}

		public BaseActionType TargetAction
		{
			get { return _entityAction; }
		}
	}
}
