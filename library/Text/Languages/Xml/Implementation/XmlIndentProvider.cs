using System;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Text.Languages.Xml;
using QuaneniaSoftware.Text.Lexing;
using QuaneniaSoftware.Text.Parsing;
using QuaneniaSoftware.Text.Utility;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor;

namespace QuaneniaSoftware.Text.Languages.Xml.Implementation
{
	/// <summary>
	/// Provides indent logic for XML based on language semantics.
	/// </summary>
	public class XmlIndentProvider :
		IIndentProvider, IEditorDocumentTextChangeEventSink
	{
void IEditorDocumentTextChangeEventSink.NotifyDocumentTextChanged(SyntaxEditor editor, EditorSnapshotChangedEventArgs e)
{
	this.OnDocumentTextChanged(editor, e);
}

	void IEditorDocumentTextChangeEventSink.NotifyDocumentTextChanging(SyntaxEditor editor, EditorSnapshotChangingEventArgs e)
{
	this.OnDocumentTextChanging(editor, e);
}

	private static bool isBetweenStartAndEndTag(ITextSnapshotReader reader)
{
	if (reader == null)
	{
		throw new ArgumentNullException("reader");
	}
	int lineIndex = reader.SnapshotLine.Index;
	// Moving forward from the Enter position, only WhiteSpace tokens may come before an EndTagStart token on
	// the same line; anything else, or leaving the line, returns false.
	while (!reader.IsAtSnapshotEnd)
	{
		IToken token = reader.Token;
		if (token == null)
		{
			return false;
		}
		else if (token.StartPosition.Line != lineIndex)
		{
			return false;
		}
		else if (token.Id == XmlTokenId.EndTagStart)
		{
			break;
		}
		else if (token.Id == XmlTokenId.WhiteSpace)
		{
			reader.GoToNextToken();
			continue;
		}
		return false;
	}
	// Reaching the end of the snapshot means no EndTagStart token follows.
	if (reader.IsAtSnapshotEnd)
	{
		return false;
	}
	// Steps back from the EndTagStart token and scans leftward across WhiteSpace tokens; true only when a
	// StartTagEnd token on the same line comes first.
	reader.GoToPreviousToken();
	while (!reader.IsAtSnapshotStart)
	{
		IToken token = reader.Token;
		if (token == null)
		{
			return false;
		}
		else if (token.StartPosition.Line != lineIndex)
		{
			return false;
		}
		else if (token.Id == XmlTokenId.StartTagEnd)
		{
			return true;
		}
		else if (token.Id == XmlTokenId.WhiteSpace)
		{
			reader.GoToPreviousToken();
			continue;
		}
		return false;
	}
	return false;
}
	/// <summary>
/// Occurs after the document has been changed.
/// </summary>
/// <param name="editor">The <see cref="T:QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.SyntaxEditor" /> that fired the event.</param>
/// <param name="e">A <see cref="T:QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.EditorSnapshotChangedEventArgs" /> that contains the event data.</param>
protected virtual void OnDocumentTextChanged(SyntaxEditor editor, EditorSnapshotChangedEventArgs e)
{
	if ((editor == null) || editor.Document.IsReadOnly || (e == null) || (e.TextChange == null))
	{
		return;
	}
	// Only Enter typed in the active view is acted on; undo and redo are skipped so replaying the
	// change does not insert a second line break.
	if ((e.TextChange.Source != editor.ActiveView) || (e.TextChange.Type != TextChangeTypes.Enter))
	{
		return;
	}
	if (e.TextChange.IsUndo || e.TextChange.IsRedo)
	{
		return;
	}
	// The Enter change is read from the old snapshot at its first operation's start, so tokens
	// reflect the line as it was before the break.
	ITextChangeRangedOperation operation = (ITextChangeRangedOperation)e.TextChange.Operations[0];
	ITextSnapshotReader reader = e.OldSnapshot.GetReader(operation.StartOffset);
	if (!isBetweenStartAndEndTag(reader))
	{
		return;
	}
	TextPosition position = operation.StartPosition;
	// The closing tag is pushed onto a new line carrying the original line's indent, and the caret
	// stays on the new inner line.
	int indentAmount = e.OldSnapshot.Lines[position.Line].IndentAmount;
	string indentText = StringHelper.GetIndentText(editor.Document.AutoConvertTabsToSpaces, editor.Document.TabSize, indentAmount);
	editor.ActiveView.InsertSurroundingText(string.Empty, "\r\n" + indentText);
}

	/// <summary>
/// Occurs before the document is changed.
/// </summary>
/// <param name="editor">The <see cref="T:QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.SyntaxEditor" /> that fired the event.</param>
/// <param name="e">A <see cref="T:QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.EditorSnapshotChangingEventArgs" /> that contains the event data.</param>
protected virtual void OnDocumentTextChanging(SyntaxEditor editor, EditorSnapshotChangingEventArgs e)
{
}
public XmlIndentProvider()
{
	Bootstrap.Initialize();
}
	/// <summary>
/// Gets the document indentation mode.
/// </summary>
/// <value>The document indentation mode.</value>
public IndentMode Mode
{
	get
	{
		return IndentMode.Smart;
	}
}

	/// <summary>
	/// Gets the indentation amount for the specified location.
	/// </summary>
	/// <param name="snapshotOffset">A <see cref="T:QuaneniaSoftware.Text.TextSnapshotOffset" /> to determine the indentation for.</param>
	/// <param name="defaultAmount">The default indent amount to use if one can't be determined.</param>
	/// <returns>The amount to indent the code for the specified location.</returns>
	public int GetIndentAmount(TextSnapshotOffset snapshotOffset, int defaultAmount)
{
	if (snapshotOffset.IsDeleted)
	{
		return defaultAmount;
	}
	else
	{
		ICodeDocument document = snapshotOffset.Snapshot.Document as ICodeDocument;
		if (document == null)
		{
			return defaultAmount;
		}
		else
		{
			ITextSnapshotReader reader = snapshotOffset.Snapshot.GetReader(snapshotOffset.Offset);
			if (reader == null)
			{
				return defaultAmount;
			}
			else
			{
				// Starts at the current token's start so the token under the offset is not counted
				// among the earlier tokens.
				if (!reader.IsAtTokenStart)
				{
					reader.GoToCurrentTokenStart();
				}
				int? baseLineIndex = null;
				int extraIndent = 0;
				while (reader.GoToPreviousToken())
				{
					IToken token = reader.Token;
					if (token == null)
					{
						continue;
					}
					switch (token.Id)
					{
						// The first StartTagStart or EndTagStart token found going back fixes the base line; for
						// example, a base line indented 4 with a one-character StartTagEnd seen and tab
						// size 4 gives 8.
						case XmlTokenId.StartTagStart:
						case XmlTokenId.EndTagStart:
						{
							baseLineIndex = reader.SnapshotLine.Index;
							break;
						}
						case XmlTokenId.StartTagEnd:
						{
							// Only a one-character StartTagEnd token adds one tab size to the indent; a
							// longer one sets the extra to 0. Because the scan runs backwards, the
							// token nearest the offset sets the value unless a later-seen StartTagEnd
							// token replaces it.
							extraIndent = token.Length == 1 ? document.TabSize : 0;
							break;
						}
					}
					if (baseLineIndex != null)
					{
						break;
					}
				}
				// With no such token before the offset, the caller's default is kept.
				if (baseLineIndex == null)
				{
					return defaultAmount;
				}
				else
				{
					return reader.Snapshot.Lines[baseLineIndex.Value].IndentAmount + extraIndent;
				}
			}
		}
	}
}
	}
}
