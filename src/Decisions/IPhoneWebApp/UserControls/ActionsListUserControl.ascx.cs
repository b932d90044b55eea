/*
 * Renders the actions available for the page's current entity, or for the current folder when no
 * entity is selected. PreRender picks the source: with an action query parameter it asks the
 * folder service for the Execute actions of the first report action kept in session; otherwise it
 * asks the folders repository for one page of actions, sized and positioned by the pager. Both
 * repeaters bind to the same list. Item binding shows category headers when the category changes,
 * and GetRedirectionUrl builds a link object for each action.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Decisions.IPhoneWebApp.UserControls;
using DecisionsFramework.Design.Report;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Utilities;
using RenriZa.Actions.Handlers.Abstract;
using RenriZa.Code;

namespace Decisions.IPhoneWebApp.UserControls
{
    using Folder = DecisionsFramework.ServiceLayer.Services.Folder.Folder;

    public class ActionsListUserControl : UserControl
    {
        protected MultiView mwActionsList;
        protected View wNoItems;
        protected View wItemsList;
        protected Repeater rpActionsInfo;
        protected Repeater rpActions;
        protected PagerWebUserControl pager;

        public string URLPrefix { get; set; }
        public int repAction { get; set; }
        public string entityID { get; set; }
        /// <summary>
        /// Holds the category of the previously bound item so that a header appears only when the
        /// category changes. It starts empty, so the first item gets a header unless its category
        /// is also empty.
        /// </summary>
        private string _currentCategory = string.Empty;

        protected void Page_PreRender(object sender, EventArgs e)
        {
            var page = (BasePage) Page;
            // Falls back to the current folder when no entity is selected. The type name then
            // becomes the Folder type's full name, so the repository treats the folder itself as
            // the entity.
            string entityID = page.CurrentEntity != null ? page.CurrentEntity.Id : page.CurrentFolder.FolderID;
            string entityTypeName = page.CurrentEntity != null ? page.CurrentEntity.TypeName : typeof (Folder).FullName;

            var action = Request.QueryString["action"];
            if (action != null)
            {
                // Expects the session to hold a non-empty array. Only element zero's type name and
                // id are used, and the lookup is limited to Execute actions.
                var reportActions = (EntityReportAction[])HttpContext.Current.Session["reportTextOutput"];
                var actions =
                    ServicesHolder.FolderServiceClient.GetActionsForAnyEntity(Request.GetCurrentContext(),
                        new EntityActionType[] {EntityActionType.Execute}, reportActions[0].EntityTypeName, reportActions[0].EntityID);

                if (actions.Length != 0)
                {
                    pager.UrlPrefix = URLPrefix;
                    mwActionsList.SetActiveView(wItemsList);

                    rpActions.DataSource = actions;
                    rpActions.DataBind();

                    rpActionsInfo.DataSource = actions;
                    rpActionsInfo.DataBind();
                }
                else
                {
                    mwActionsList.SetActiveView(wNoItems);
                }
            }

            else
            {
                int totalActions;
                // Returns only the slice for pager.CurrentPage, at pager.ItemsOnPage items per
                // page, and reports the overall count through totalActions.
                var actionsList = RepositoryFactory.GetInstance().FoldersRepository().GetEntityActions(
                    page.Request.GetCurrentContext(),
                    entityTypeName, entityID, pager.CurrentPage, pager.ItemsOnPage, out totalActions);

                if (actionsList.Count > 0)
                {
                    // The repository's overall count, not the slice length, drives the pager's
                    // page numbers. It is set here so that it is in place before the pager's own
                    // PreRender builds its links.
                    pager.TotalItems = totalActions;
                    pager.UrlPrefix = URLPrefix;
                    mwActionsList.SetActiveView(wItemsList);

                    rpActions.DataSource = actionsList;
                    rpActions.DataBind();

                    rpActionsInfo.DataSource = actionsList;
                    rpActionsInfo.DataBind();
                }
                else
                {
                    mwActionsList.SetActiveView(wNoItems);
                }
            }
        }

        protected void rpActions_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Header and footer items carry no data item, so they are skipped.
            if (e.Item.DataItem == null) return;

            var plHeader = (PlaceHolder) e.Item.FindControl("plHeader");

            plHeader.Visible = false;
            // The header shows only on a change from the previous item's category, so the list is
            // expected to arrive grouped by category. Categories A, A, B give headers on items 0
            // and 2, while A, B, A gives three headers. On each header after the first,
            // placeholders that close the previous collapsed group and open a new one are also
            // shown.
            if (_currentCategory != ((BaseActionType) e.Item.DataItem).Category)
            {
                _currentCategory = ((BaseActionType) e.Item.DataItem).Category;
                plHeader.Visible = true;
                if (e.Item.ItemIndex != 0)
                {
                    var phFinishPreviousCollapsed = (PlaceHolder) e.Item.FindControl("phFinishPreviousCollapsed");
                    var phStartnewCollapsed = (PlaceHolder) e.Item.FindControl("phStartnewCollapsed");
                    phFinishPreviousCollapsed.Visible = true;
                    phStartnewCollapsed.Visible = true;
                }
            }
        }

        /// <summary>
        /// Applies the same entity-or-folder fallback as PreRender and feeds the EntityID of each
        /// action link.
        /// </summary>
        protected string CurrentEntityId
        {
            get
            {
                var page = (BasePage) Page;

                return page.CurrentEntity == null ? page.CurrentFolder.FolderID : page.CurrentEntity.Id;
            }
        }

        /// <summary>
        /// Returns empty when the action has no web form handler. Handlers assignable to
        /// IContainerActionHandler get navigationType dialog, and all others get self. The result
        /// is an object literal such as
        /// {url:"...ActionController.aspx?actionID=...&amp;EntityID=...",navigationType:"self"},
        /// with the id and entity values URL-encoded.
        /// </summary>
        protected string GetRedirectionUrl(BaseActionType action)
        {
            if (action.WebFormActionHandler == null)
                return string.Empty;

            var navigationType = "self";
            var handlerType = TypeUtilities.FindTypeByFullName(action.WebFormActionHandler.ClassName, true);
            if (typeof(IContainerActionHandler).IsAssignableFrom(handlerType))
                navigationType = "dialog";

            var href = string.Format("{{url:\"{0}IPhone/ActionController.aspx?actionID={1}&EntityID={2}\",navigationType:\"{3}\"}}",
                MyHelpers.GetAppAbsoluteRoot(Request), Server.UrlEncode(action.ActionUniqueName), Server.UrlEncode(CurrentEntityId), navigationType);
            // Backslashes are doubled before slashes are escaped. If the order were reversed, the
            // backslashes added for the slashes would be doubled too. For example, a/b becomes
            // a\/b.
            href = href.Replace(@"\", @"\\").Replace("/", @"\/");
            return href;
        }

        public string EntityTypeName { get; set; }
    }
}
