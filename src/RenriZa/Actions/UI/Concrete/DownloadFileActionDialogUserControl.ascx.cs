/*
 * Information dialog with a download link that passes the link's click on to whoever subscribed to
 * OnDownloadFileClick.
 */
using System;
using System.Web.UI.WebControls;
using DecisionsFramework;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Actions.System;
using DecisionsFramework.ServiceLayer.Utilities;
using RenriZa.Actions.UI.Abstract;

namespace RenriZa.Actions.UI.Concrete
{
	public class DownloadFileActionDialogUserControl : ShowInformationDialogUserControl
	{
        protected System.Web.UI.WebControls.LinkButton lbDownloadFile;

        public event EventHandler OnDownloadFileClick;

        /// <summary>
        /// Attaches the click handler during Init on every request, because event subscriptions are
        /// not kept between requests.
        /// </summary>
        protected void Page_Init(object sender, EventArgs e)
        {
            lbDownloadFile.Click += new EventHandler(lbDownloadFile_Click);
        }

        private void lbDownloadFile_Click(object sender, EventArgs e)
        {
			// Raises the event with a null sender, so subscribers cannot rely on the sender
			// argument. Nothing happens when no one has subscribed.
			if(OnDownloadFileClick!=null)
                OnDownloadFileClick(null,e);
        }
	}
}
