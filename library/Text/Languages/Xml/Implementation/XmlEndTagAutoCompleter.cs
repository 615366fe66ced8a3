/*
 * Inserts closing XML markup after the user types in an editor view. AutoComplete reads the token
 * at the caret and branches on its lexical state. After a one-character StartTagEnd in the Default
 * state, the code walks back to the tag name. It then either inserts a matching end tag at the
 * caret, when the context has a target element and matchTagNameToStart agrees, or inserts "/"
 * before that token. In the StartTag state, a StartTagText token ending in "/" gets ">" appended.
 * One reader is moved by every step, so callers save and restore its offset around each scan.
 */
using System;
using System.Linq;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Text.Languages.Xml;
using QuaneniaSoftware.Text.Lexing;
using QuaneniaSoftware.Text.Parsing;
using QuaneniaSoftware.Text.Parsing.Implementation;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor;

namespace QuaneniaSoftware.Text.Languages.Xml.Implementation
{
	/// <summary>
	/// A language service that provides auto-completion of end tags.
	/// </summary>
	public class XmlEndTagAutoCompleter
		: IXmlEndTagAutoCompleter
	{
private void autoCompleteEndTagAfterStartTag(IEditorView view, ITextSnapshotReader reader)
{
	// The caret offset is saved here because the reverse read and the backward walk both move the
	// reader, and it is later the insertion point.
	int offset = reader.Offset;
	IToken token = reader.ReadTokenReverse();
	if (token == null)
	{
		return;
	}
	else if (token.Id != XmlTokenId.StartTagEnd)
	{
		return;
	}
	else if (token.Length == 1)
	{
		// Only a one-character StartTagEnd token reaches this branch; longer ones insert nothing.
		string tagName = null;
		// Walks back to the nearest StartTagName token and keeps its trimmed text; a StartTagStart token
		// reached first ends the method with nothing inserted.
		while (reader.GoToPreviousToken())
		{
			int tokenId = reader.Token.Id;
			if (tokenId == XmlTokenId.StartTagStart)
			{
				return;
			}
			if (tokenId == XmlTokenId.StartTagName)
			{
				tagName = reader.TokenText.Trim();
				break;
			}
		}
		if (tagName != null)
		{
			if (hasTargetElement(new XmlContextFactory().CreateContext(new TextSnapshotOffset(reader.Snapshot, reader.Offset))))
			{
				// The backward walk left the reader on the tag name, and the forward scan in
				// isNextEndTagMissing must start from the caret.
				reader.Offset = offset;
				if (matchTagNameToStart(reader, tagName))
				{
					// RetainSelection keeps the caret where it was, in front of the inserted end
					// tag.
					reader.Snapshot.Document.InsertText(TextChangeTypes.AutoComplete, offset, "</" + tagName + ">", new TextChangeOptions { CheckReadOnly = true, RetainSelection = true });
				}
			}
			else
			{
				// Without a target element, "/" goes at offset - 1, in front of the one-character
				// StartTagEnd token read just before the caret.
				reader.Snapshot.Document.InsertText(TextChangeTypes.AutoComplete, offset - 1, "/", new TextChangeOptions { RetainSelection = true });
			}
		}
	}
}

	private void autoCompleteEmptyElementEnd(IEditorView view, ITextSnapshotReader reader)
{
	int offset = reader.Offset;
	IToken token = reader.ReadTokenReverse();
	if (token != null && token.Id == XmlTokenId.StartTagText && reader.TokenText.EndsWith("/"))
	{
		// The ">" is placed at the caret, right after the StartTagText token that ends with "/".
		reader.Snapshot.Document.InsertText(TextChangeTypes.AutoComplete, offset, ">");
	}
}

	private static bool isNextEndTagMissing(ITextSnapshotReader reader, string text)
{
	bool scanForward = true;
	if (reader.Token != null)
	{
		int tokenId = reader.Token.Id;
		if ((tokenId == XmlTokenId.StartTagStart) || (tokenId == XmlTokenId.EmptyElementEnd) || (tokenId == XmlTokenId.EndTagName))
		{
			scanForward = false;
		}
	}
	// When the reader is not already on a StartTagStart, EmptyElementEnd or EndTagName token, it scans forward; finding
	// none means no end tag follows.
	if (scanForward && !reader.GoToNextTokenWithId(new int[] {XmlTokenId.StartTagStart, XmlTokenId.EndTagName, XmlTokenId.EmptyElementEnd}))
	{
		return true;
	}
	if (reader.Token == null)
	{
		return false;
	}
	// A StartTagStart or EmptyElementEnd token found first means the scan met other markup before
	// any end tag, so nothing counts as missing.
	if (reader.Token.Id != XmlTokenId.EndTagName)
	{
		return false;
	}
	// A following EndTagName token with different text counts as missing, so a differently named
	// closing tag does not block insertion.
	return (reader.TokenText != text);
}
	private static bool matchTagNameToStart(ITextSnapshotReader reader, string matchText)
{
	// Saved because isNextEndTagMissing moves the reader forward, and the context below must be
	// built at the caret.
	int offset = reader.Offset;
	if (isNextEndTagMissing(reader, matchText))
	{
		return true;
	}
	ICodeDocument document = reader.Snapshot.Document as ICodeDocument;
	if (document == null)
	{
		return false;
	}
	IXmlParseData parseData = document.ParseData as IXmlParseData;
	// Stale or absent parse data triggers a wait for the ambient dispatcher's parse of this
	// document before the data is read again.
	if ((parseData == null) || (parseData.Snapshot != document.CurrentSnapshot))
	{
		if (AmbientParseRequestDispatcherProvider.Dispatcher != null)
		{
			AmbientParseRequestDispatcherProvider.Dispatcher.WaitForParse(ParseRequest.GetParseHashKey(document));
		}
		parseData = document.ParseData as IXmlParseData;
		if (parseData == null)
		{
			return false;
		}
	}
	IXmlContext context = new XmlContextFactory().CreateContext(new TextSnapshotOffset(reader.Snapshot, offset));
	if (context.ElementHierarchy == null)
	{
		return false;
	}
	// The last entry in the hierarchy is the innermost element around the caret.
	IXmlElementContext element = System.Linq.Enumerable.LastOrDefault<IXmlElementContext>(context.ElementHierarchy);
	if (element == null)
	{
		return false;
	}
	TextSnapshotRange? endTagRange = element.EndTagSnapshotRange;
	if (endTagRange == null)
	{
		return true;
	}
	if (!isEndTagNamed(endTagRange.Value, matchText))
	{
		return true;
	}
	// This walks outward through ancestors that share the name. For hierarchy [a, a] with an inner
	// end tag "</a>" and an outer element that has none, the loop returns true because the
	// existing end tag is taken by the ancestor.
	for (int i = context.ElementHierarchy.Count - 2; i >= 0; i--)
	{
		element = context.ElementHierarchy[i];
		if (element.StartTagNameSnapshotRange.Text != matchText)
		{
			return false;
		}
		if (element.EndTagSnapshotRange == null)
		{
			return true;
		}
	}
	// Every same-named ancestor already has an end tag, so nothing is inserted.
	return false;
}
	private static bool hasTargetElement(IXmlContext context)
{
	return context.TargetElement != null;
}
	private static bool isEndTagNamed(TextSnapshotRange value, string matchText)
{
	// Removes the "</" prefix and the final character. For "</item>", AbsoluteLength is 7, so
	// Substring(2, 4) gives "item".
	return (value.AbsoluteLength > 3) && (value.Text.Substring(2, value.AbsoluteLength - 3).Trim() == matchText);
}
	/// <summary>
/// Auto-completes the specified <see cref="T:QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IEditorView" />.
/// </summary>
/// <param name="view">The <see cref="T:QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IEditorView" /> to auto-complete.</param>
/// <exception cref="T:System.ArgumentNullException"><c>view</c> is <c>null</c>.</exception>
public void AutoComplete(IEditorView view)
{
	if (view == null)
	{
		throw new ArgumentNullException("view");
	}
	ITextSnapshotReader reader = view.GetReader();
	if (reader == null)
	{
		return;
	}
	// At the snapshot start no typed token precedes the caret, so there is nothing to complete.
	if (!reader.IsAtSnapshotStart)
	{
		IToken token = reader.Token;
		if (token != null)
		{
			// The Default lexical state handles the StartTagEnd path; StartTag handles only StartTagText tokens; other
			// states insert nothing.
			switch (token.LexicalStateId)
			{
				case XmlLexicalStateId.Default:
				{
					this.autoCompleteEndTagAfterStartTag(view, reader);
					break;
				}
				case XmlLexicalStateId.StartTag:
				{
					if (token.Id == XmlTokenId.StartTagText)
					{
						this.autoCompleteEmptyElementEnd(view, reader);
					}
					break;
				}
			}
		}
	}
}
		public XmlEndTagAutoCompleter()
		{
			Bootstrap.Initialize();
		}
	}
}
