using System.Web.UI.WebControls;

namespace RenriZa.Editor
{
	/// <summary>
	/// Builds plain ASP.NET buttons that look like CuteEditor toolbar buttons and call the editor's
	/// client-side API.
	/// </summary>
	public static class ToolbarButtons
	{
		/// <summary>
		/// Creates a button to handle insert image action
		/// </summary>
		/// <returns></returns>
		public static Button CreateInsertImageButton()
		{
			// Every onclick script ends with "return false;" so the button runs the editor command
			// without posting the form.
			return CreateCustomButton("Insert Image", "Inserts an image", "CuteEditor_GetEditor(this).ExecCommand('insertimage',false,'insertimage'); return false;");
		}

		/// <summary>
		/// Creates a button to handle insert custom dialog action
		/// </summary>
		/// <param name="dialogUrl">Url for custom dialog</param>
		/// <param name="dialogWidth">Dialog width property</param>
		/// <param name="dialogHeight">Dialog height property</param>
		/// <returns></returns>
		public static Button CreateInsertCustomDialogButton(string dialogUrl, string dialogWidth, string dialogHeight)
		{
			// The dialog URL and size are inserted into script unescaped. A quote in any of them
			// breaks the onclick script.
			return CreateCustomButton("Insert Link", "Inserts a link", string.Format("var editor = CuteEditor_GetEditor(this); var newwin=editor.ShowDialog(null, '{0}',editor,'dialogWidth:{1};dialogHeight:{2}'); return false;", dialogUrl, dialogWidth, dialogHeight));
		}

		/// <summary>
		/// Creates a button to handle insert video/media action
		/// </summary>
		/// <returns></returns>
		public static Button CreateInsertVideoButton()
		{
			return CreateCustomButton("Insert Video", "Inserts a video", "CuteEditor_GetEditor(this).ExecCommand('insertmedia',false,'insertmedia'); return false;");
		}

		/// <summary>
		/// Create a button to handle insert file action
		/// </summary>
		/// <returns></returns>
		public static Button CreateInsertFileButton()
		{
			return CreateCustomButton("Insert File", "Inserts a file", "CuteEditor_GetEditor(this).ExecCommand('insertdocument',false,'insertdocument'); return false;");
		}

		/// <summary>
		/// Create a button with a given info
		/// </summary>
		/// <param name="name"></param>
		/// <param name="toolTip"></param>
		/// <param name="onClick"></param>
		/// <returns></returns>
		public static Button CreateCustomButton(string name, string toolTip, string onClick)
		{
			Button btn = new Button();
			// set button properties
			btn.ToolTip = toolTip;
			// This CSS class and the mouse handlers below make the button behave like the editor's
			// own buttons.
			btn.CssClass = "CuteEditorButton";
			btn.Text = name;

			SetMouseEvents(btn);

			// This replaces any onclick that was set earlier.
			btn.Attributes["onclick"] = onClick;
			return btn;
		}

		/// <summary>
		/// Setting button mouse events
		/// </summary>
		/// <param name="control"></param>
		private static void SetMouseEvents(Button control)
		{
			control.Attributes["onmousedown"] = "CuteEditor_ButtonCommandDown(this)";
			control.Attributes["onmouseup"] = "CuteEditor_ButtonCommandUp(this)";
			control.Attributes["ondragstart"] = "CuteEditor_CancelEvent()";
		}
	}
}
