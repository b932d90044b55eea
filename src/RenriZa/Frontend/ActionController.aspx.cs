/*
 * Page that looks up an action from the ActionID and EntityID request values and lets that
 * action's web form handler build its UI inside the pCustom panel. The controls are built during
 * Init on postbacks and during Load on the first request. On a postback they therefore exist early
 * enough to receive posted events.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using CuteEditor;
using RenriZa.Code;
using DecisionsFramework;
using DecisionsFramework.Design.Service.Context;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.Entity;

namespace RenriZa.Frontend
{
  public class ActionController : System.Web.UI.Page
  {
    protected System.Web.UI.HtmlControls.HtmlForm frmMyForm;
    protected System.Web.UI.WebControls.Panel pCustom;

    protected void Page_Init(object sender, EventArgs e)
    {
      // If postback need to hook in the dynamic action controls so that they will be wired up to receive events
      if (IsPostBack)
        InitCustomActionControl();
    }

    protected void Page_Load(object sender, EventArgs e)
    {
      // Create the dynamic action controls
      if (!IsPostBack)
        InitCustomActionControl();
    }
    /// <summary>
    /// Throws InvalidOperationException when either request value is empty or when no action is
    /// found for the id.
    /// </summary>
    private void InitCustomActionControl()
    {
      string actionId;
      actionId = Request["ActionID"];
      if (string.IsNullOrEmpty(actionId))
        throw new InvalidOperationException("ActionID parameter is empty");

      ActionFrom actionFrom = ActionFrom.Cms;

      // EntityID comes already URL-decoded by the request, so a literal '%' or '+' in an id stays.
      string entityId = Request["EntityID"];
      
      if (string.IsNullOrEmpty(entityId))
      {
        throw new InvalidOperationException("EntityID parameter is empty");
      }


      // The action id is URL-decoded once more before the lookup; the entity id is not.
      BaseActionType action = Decisions.IPhoneWebApp.RepositoryFactory.GetInstance().ActionsRepository().GetActionInfo(RequestHelper.GetCurrentContext(Request), Server.UrlDecode(actionId));
      if (action == null)
        throw new InvalidOperationException("Can't find action with provided ID");

      // An action named View Page, in any letter case, only registers a call to the client-side
      // callViewPage function and builds no controls.
      if (action.Name.Equals("View Page", StringComparison.CurrentCultureIgnoreCase))
      {
        Page.ClientScript.RegisterClientScriptBlock(this.GetType(),"callViewPage", "callViewPage();", true);
        return;
      }
      // ActionFrom is always Cms on this page.
      WebFormActionHandlerInvoker customHandler = new WebFormActionHandlerInvoker(action, pCustom, actionFrom);
      customHandler.Execute(RequestHelper.GetCurrentContext(Request), entityId);
    }
  }

}
