using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor;

namespace QuaneniaSoftware.Text.Languages.Xml
{
	/// <summary>
	/// Auto-completes end tags as the user types.
	/// </summary>
	public interface IXmlEndTagAutoCompleter
	{
		/// <summary>Completes the tag at the caret of the view.</summary>
		void AutoComplete(IEditorView view);
	}
}
