/*
 * Information dialog that shows a result table through nested repeaters. SetupDialog stores the
 * result data and context, binds the outer repeater to the rows, then runs the base setup with an
 * empty description. The outer repeater's item handler binds an inner header repeater to the
 * columns, and for each row item it binds an inner repeater to that row's cells.
 */
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Actions.Entity;
using DecisionsFramework.ServiceLayer.Utilities;
using RenriZa.Actions.UI.Abstract;
using System.Web.UI.WebControls;

namespace RenriZa.Actions.UI.Concrete
{
	public class EntityBrowseActionDialogUserControl : ShowInformationDialogUserControl
	{
        private ResultData resultData;
        private AbstractUserContext userContext;
        private EntityBrowseAction entityBrowseAction;
        private string entityID;
        protected Repeater rpEntity;

        public void SetupDialog(string title, AbstractUserContext userContext, EntityBrowseAction entityBrowseAction, ResultData entityBrowseData, string entityID)
        {
            this.resultData = entityBrowseData;
            this.userContext = userContext;
            this.entityBrowseAction = entityBrowseAction;
            this.entityID = entityID;

            InitEntityGrid();
            SetupDialog(title, string.Empty);
        }

        private void InitEntityGrid()
        {
            rpEntity.DataSource = resultData.Rows;
            // The handler is attached before DataBind so that it fires for the header and for
            // every row during this bind.
            rpEntity.ItemDataBound += new RepeaterItemEventHandler(rpEntity_ItemDataBound);
            rpEntity.DataBind();
        }

        private void rpEntity_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Every item other than the header is treated as a data row, and its DataItem is cast
            // to ReportRow.
            if (e.Item.ItemType == ListItemType.Header)
            {
                Repeater rpHeader = (Repeater)e.Item.FindControl("rpHeader");
                rpHeader.DataSource = resultData.Columns;
                rpHeader.DataBind();
            }
            else
            {
                ReportRow row = (ReportRow)e.Item.DataItem;
                Repeater rpItem = (Repeater)e.Item.FindControl("rpItem");
                rpItem.DataSource = row.Data;
                rpItem.DataBind();
            }
        }
	}
}
