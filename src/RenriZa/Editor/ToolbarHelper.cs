using CuteEditor;

namespace RenriZa.Editor
{
	public static class ToolbarHelper
	{
		/// <summary>
		/// Using this function to hide all the functions that make us loose sessions/authentication
		/// (we need to access outside the application path on all those functions so we need a better
		/// solution.
		/// </summary>
		/// <param name="editor"></param>
		public static void SetupHtmlEditor(CuteEditor.Editor editor)
		{
			editor.AutoConfigure = AutoConfigure.Simple;
			editor.DisableItemList = "save, help, preview, new, DocumentPropertyPage, LinkTree, Images, Codes, CssClass, ImageGalleryByBrowsing, " +
															 "InsertImage, InsertFlash, InsertMedia, InsertDocument, InsertTemplate";
		}
	}
}
