/*
 * Code-behind for an information dialog with a single close button that also carries a string to
 * display. SetupDialog stores the text in _message, then runs the base three-argument setup with
 * the title, label and close button text.
 */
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
	public class DisplayStringActionDialogUserControl : ShowInformationDialogUserControl
	{
	    /// <summary>
	    /// Protected, so the control's markup, which inherits from this class, can read it. It is
	    /// set only by SetupDialog.
	    /// </summary>
	    protected string _message;

        public void SetupDialog(string title, string label, string closeButtonText, string text)
		{
		    _message = text;

            SetupDialog(title, label, closeButtonText);
		}
	}
}
