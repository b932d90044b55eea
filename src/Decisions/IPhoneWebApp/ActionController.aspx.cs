/*
 * Runs one framework action against one entity on a page of its own. The action and entity IDs
 * come from the request, the action is looked up in the actions repository, and a
 * WebFormActionHandlerInvoker executes it for the entity with the pCustom panel.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using RenriZa;

namespace Decisions.IPhoneWebApp
{
	public partial class ActionController : BasePage
	{
		/// <summary>
		/// On postbacks the handler runs during Init, so anything it places in pCustom exists
		/// before ASP.NET restores view state and raises postback events; first requests run it
		/// from Page_Load instead.
		/// </summary>
		protected void Page_Init( object sender, EventArgs e )
		{
			if ( IsPostBack )
				InitCustomActionControl();
		}

		protected void Page_Load( object sender, EventArgs e )
		{
			if ( ! IsPostBack )
				InitCustomActionControl();
		}

		private void InitCustomActionControl()
		{
			// Request lookups ignore key case, so the lowercase actionID and entityID that
			// Folder's redirect sends match these keys.
			string actionID = Request[ "ActionID" ];
			if ( string.IsNullOrEmpty( actionID ) )
				throw new InvalidOperationException( "ActionID parameter is empty" );

			string entityID = Request[ "EntityID" ];
			if ( string.IsNullOrEmpty( entityID ) )
				throw new InvalidOperationException( "EntityID parameter is empty" );

			BaseActionType action = RepositoryFactory.GetInstance().ActionsRepository().GetActionInfo(Request.GetCurrentContext(), Server.UrlDecode( actionID ) );
			if (action == null)
				throw new InvalidOperationException("Can't find action with provided ID");

			WebFormActionHandlerInvoker handler = new WebFormActionHandlerInvoker(action, pCustom, ActionFrom.Iphone);
			handler.Execute(Request.GetCurrentContext(), entityID);
		}
	}
}
