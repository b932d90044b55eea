/*
 * Lets the user tick groups from the full group list. SetupDialog fetches all groups from the
 * group service for the current request's user and binds them to a checkbox list. It ticks those
 * whose names match the supplied groups and sets fixed captions. GetGroups maps the ticked ids
 * back to the Group objects kept from that fetch.
 */
using System;
using System.Collections;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DecisionsFramework.ServiceLayer.Services.Groups;
using DecisionsFramework.ServiceLayer.Services.Types;
using DecisionsFramework.ServiceLayer.Services.Accounts;

namespace RenriZa.Actions.UI.Concrete
{
    public partial class PickGroupsActionDialogUserControl : Abstract.OkCancelDialogUserControl
    {
        /// <summary>
        /// Filled by SetupDialog and needed by GetGroups; it is a plain field, so it holds data
        /// only within the request that ran SetupDialog.
        /// </summary>
        Group[] allGroups;

        public void SetupDialog(Group[] groups)
        {
            GroupServiceClient groupService = new GroupServiceClient();
            // One service call per setup, using the context taken from the current request.
            allGroups = groupService.GetAll(RequestHelper.GetCurrentContext(Request));
            cbGroupsTree.DataSource = allGroups;
            cbGroupsTree.DataTextField = "EntityName";
            cbGroupsTree.DataValueField = "GroupId";
            // Each item shows EntityName and carries GroupId as its value.
            cbGroupsTree.DataBind();
            foreach (ListItem liGroup in cbGroupsTree.Items)
            {
                foreach (Group group in groups)
                {
                    // Matching is by display name, not id, so every group sharing a preselected
                    // name is ticked.
                    if (liGroup.Text == group.EntityName)
                    {
                        liGroup.Selected = true;
                    }
                }
            }
            // Title "Select a Group :", empty description, OK caption "Select".
            SetupDialog("Select a Group :", "", "Select");
        }

        public Group[] GetGroups()
        {
            ArrayList selectedGroupIds = new ArrayList();
            foreach (ListItem liGroup in cbGroupsTree.Items)
            {
                if (liGroup.Selected)
                {
                    selectedGroupIds.Add(liGroup.Value);
                }
            }

            // Null rather than an empty array when no groups were loaded. Otherwise it returns the
            // loaded groups whose GroupId is among the ticked item values, in load order.
            return ((allGroups != null) && (allGroups.Length > 0)) ? allGroups.Where(g => selectedGroupIds.Contains(g.GroupId)).ToArray() : null;
        }
    }
}
