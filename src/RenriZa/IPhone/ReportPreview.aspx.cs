/*
 * Mobile page that lists an entity's report output. Load fetches the full text output for the
 * entityID query value and binds it to a repeater. Two protected helpers build each item's link
 * and the text it displays.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Decisions.IPhoneWebApp;
using DecisionsFramework.Design.Report.Service.Comunication;
using System.Web.UI.WebControls;
using DecisionsFramework.Design.Report.Service;
using DecisionsFramework.Utilities;
using DecisionsFramework;
using Decisions.IPhoneWebApp.UserControls;
namespace RenriZa.IPhone
{
    public class ReportPreview : MultitabsPage
    {
        #region Web Object region

        protected BreadCrumbWebUserControl breadCrumb;
        protected Repeater rpReport;
        protected PagerWebUserControl pager;
        protected DetailsUserControl details;

        #endregion 

        #region Page Load region

        protected void Page_Load(object sender, EventArgs e)
        {
            ReportViewServiceClient client = new ReportViewServiceClient();

            ReportTextOutput[] output = client.GetReportTextOutput(RequestHelper.GetCurrentContext(Request), Request.QueryString["entityID"], null, ReportTextOutputType.Full);
            rpReport.DataSource = output;
            rpReport.DataBind();
        }
        #endregion

        protected string GetReportActionPath(ReportTextOutput reportTextOutput)
        {
            // When an item has no actions, the link points back to this page with the encoded
            // entity id appended to the current path.
            if (reportTextOutput.Actions == null) return string.Format("{0}IPhone/ReportPreview.aspx?foldersPath={1}/{2}", RequestHelper.GetAppAbsoluteRoot(Request), CurrentPathForUrl, Server.UrlEncode(Request.QueryString["entityID"]));

            // Every item that has actions writes the same session key, so after binding the key
            // holds the actions of the last such item. The link passes only their count, for
            // example action=3 for three actions.
            Session["reportTextOutput"] = reportTextOutput.Actions;
            return string.Format("{0}IPhone/Item.aspx?&entityId={1}&action={2}", RequestHelper.GetAppAbsoluteRoot(Request), Server.UrlEncode(Request.QueryString["entityID"]), reportTextOutput.Actions.Length);
        }
        protected string TrimEntityName(ReportTextOutput item)
        {
            return StringUtils.GetBodyInnerHtml(item.ItemText);
        }
    }
}
