/*
 * Code-behind for a two-button dialog where OK means approve and Cancel means reject, with an
 * optional notes box. SetupDialog must run first: it sets the title, description and button
 * labels, and it records which choice needs notes. BeforeAccept and BeforeCancel then read those
 * flags to hold back a choice whose notes are missing.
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
	public class ApproveRejectActionDialogUserControl : OkCancelDialogUserControl
	{
		protected System.Web.UI.WebControls.TextBox txtNotes;
		protected System.Web.UI.WebControls.Label lblError;

		public string Notes { get { return txtNotes.Text; } }

		protected bool _requireApproveNotes;
		bool _requireRejectNotes;
		
		/// <summary>
		/// Turns the base OK and Cancel buttons into approve and reject by relabelling them. The
		/// base fields _title and _description take the title and label.
		/// </summary>
		public void SetupDialog(string title, string label, string approveButtonLabel, string rejectButtonLabel, bool askForNotes, bool requireApproveNotes, bool requireRejectNotes)
		{
			_title = title;
			_description = label;

			btnOK.Text = approveButtonLabel;
			btnCancel.Text = rejectButtonLabel;

			_requireApproveNotes = requireApproveNotes;
			_requireRejectNotes = requireRejectNotes;

			// The box is shown when notes are asked for or are required by either button, since a
			// required note needs somewhere to be typed. For example, askForNotes false with
			// requireRejectNotes true still shows it.
			if (askForNotes | requireApproveNotes | requireRejectNotes)
			{
				txtNotes.Visible = true;
			}
			else
			{
				txtNotes.Visible = false;

			}
		}

		/// <summary>
		/// Returns false and shows lblError when approval notes are required and the box is empty;
		/// otherwise returns true. Text made only of spaces has a non-zero length, so it passes.
		/// </summary>
		protected override bool BeforeAccept()
		{
			if (_requireApproveNotes && txtNotes.Text.Length == 0)
			{
				lblError.Visible = true;
				return false;
			}

			return true;
		}

		/// <summary>
		/// Same check for the reject button, driven by _requireRejectNotes instead.
		/// </summary>
		protected override bool BeforeCancel()
		{
			if (_requireRejectNotes && txtNotes.Text.Length == 0)
			{
				lblError.Visible = true;
				return false;
			}

			return true;
		}
	}
}
