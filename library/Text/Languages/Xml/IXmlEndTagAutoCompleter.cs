using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor;

namespace QuaneniaSoftware.Text.Languages.Xml
{
	/// <summary>
	/// Auto-completes end tags as the user types.
	/// </summary>
	public interface IXmlEndTagAutoCompleter
	{
		/// <summary>
		/// Completes the tag at the caret of the view.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> to auto-complete.</param>
		void AutoComplete(IEditorView view);
	}
}
