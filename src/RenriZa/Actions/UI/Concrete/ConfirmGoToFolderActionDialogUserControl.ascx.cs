/*
 * Code-behind for an OK/Cancel dialog that adds only a five-argument SetupDialog overload;
 * everything else comes from OkCancelDialogUserControl.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DecisionsFramework;
using DecisionsFramework.Design.Report.Service;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Actions.System;
using DecisionsFramework.ServiceLayer.Auditing;
using DecisionsFramework.ServiceLayer.Authorization;
using DecisionsFramework.ServiceLayer.Services.Account;
using DecisionsFramework.ServiceLayer.Services.Comment;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.File;
using DecisionsFramework.ServiceLayer.Services.OtherService;
using DecisionsFramework.ServiceLayer.Utilities;
using Decisions.Auditing.Service;
using DecisionsFramework.Data.ORMapper;
using RenriZa.Actions.UI.Abstract;

namespace RenriZa.Actions.UI.Concrete
{
	public class ConfirmGoToFolderActionDialogUserControl : OkCancelDialogUserControl
	{
		/// <summary>
		/// Forwards the title, the label and the two button texts to the base four-argument
		/// SetupDialog. The actionFrom argument does not reach that call, so the dialog looks the
		/// same whatever the action's origin.
		/// </summary>
		public void SetupDialog(string title, string label, string OKButtonText, string CancelButtonText, ActionFrom actionFrom)
		{
			SetupDialog(title, label, OKButtonText, CancelButtonText);
		}
	}
}
