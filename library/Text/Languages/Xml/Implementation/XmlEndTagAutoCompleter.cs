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
// methods
private void autoCompleteEndTagExpectEqual(IEditorView view, ITextSnapshotReader reader)
{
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
		string text1 = null;
		bool flag2 = false;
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
				text1 = reader.TokenText.Trim();
				flag2 = true;
			}
			if (flag2)
			{
				break;
			}
		}
		if (text1 != null)
		{
			// A closing tag is inserted only when the context has a target element; otherwise a
			// slash is placed before the last character typed.
			if (hasTargetElement(new XmlContextFactory().CreateContext(new TextSnapshotOffset(reader.Snapshot, reader.Offset))))
			{
				// Restores the caret offset so the forward scan for an existing end tag starts
				// after the typed character, not at the tag name found by the reverse walk.
				reader.Offset = offset;
				if (matchTagNameToStart(reader, text1))
				{
					reader.Snapshot.Document.InsertText(TextChangeTypes.AutoComplete, offset, "</" + text1 + ">", new TextChangeOptions { CheckReadOnly = true, RetainSelection = true });
				}
			}
			else
			{
				reader.Snapshot.Document.InsertText(TextChangeTypes.AutoComplete, offset - 1, "/", new TextChangeOptions { RetainSelection = true });
			}
		}
	}
}

	private void autoCompleteEndTagRegular(IEditorView view, ITextSnapshotReader reader)
{
	int offset = reader.Offset;
	IToken token = reader.ReadTokenReverse();
	if (token != null && token.Id == XmlTokenId.StartTagText && reader.TokenText.EndsWith("/"))
	{
		// Completes a tag ending in a slash by appending the closing bracket at the caret.
		reader.Snapshot.Document.InsertText(TextChangeTypes.AutoComplete, offset, ">");
	}
}

	private static bool isNextEndTagMissing(ITextSnapshotReader reader, string text)
{
	bool flag3 = true;
	if (reader.Token != null)
	{
		int num2 = reader.Token.Id;
		if ((num2 == XmlTokenId.StartTagStart) || (num2 == XmlTokenId.EmptyElementEnd) || (num2 == XmlTokenId.Name))
		{
			flag3 = false;
		}
	}
	// When the reader is not already on a StartTagStart, EmptyElementEnd or Name token, it scans forward; finding
	// none means no end tag follows.
	if (flag3 && !reader.GoToNextTokenWithId(new int[] {XmlTokenId.StartTagStart, XmlTokenId.Name, XmlTokenId.EmptyElementEnd}))
	{
		return true;
	}
	if (reader.Token == null)
	{
		return false;
	}
	if (reader.Token.Id != XmlTokenId.Name)
	{
		return false;
	}
	// A following Name token with different text counts as missing, so a differently named
	// closing tag does not block insertion.
	return (reader.TokenText != text);
}
	private static bool matchTagNameToStart(ITextSnapshotReader reader, string matchText)
{
	int offset = reader.Offset;
	if (isNextEndTagMissing(reader, matchText))
	{
		return true;
	}
	ICodeDocument document1 = reader.Snapshot.Document as ICodeDocument;
	if (document1 == null)
	{
		return false;
	}
	IXmlParseData data1 = document1.ParseData as IXmlParseData;
	// A missing parse result, or one built for an older snapshot, is waited for once through the
	// ambient dispatcher when one exists; a result from an older snapshot is then used as is.
	if ((data1 == null) || (data1.Snapshot != document1.CurrentSnapshot))
	{
		if (AmbientParseRequestDispatcherProvider.Dispatcher != null)
		{
			AmbientParseRequestDispatcherProvider.Dispatcher.WaitForParse(ParseRequest.GetParseHashKey(document1));
		}
		data1 = document1.ParseData as IXmlParseData;
		if (data1 == null)
		{
			return false;
		}
	}
	XmlContextFactory factory1 = new XmlContextFactory();
	IXmlContext context1 = factory1.CreateContext(new TextSnapshotOffset(reader.Snapshot, offset));
	if (context1.ElementHierarchy == null)
	{
		return false;
	}
	IXmlElementContext context2 = System.Linq.Enumerable.LastOrDefault<IXmlElementContext>(context1.ElementHierarchy);
	if (context2 == null)
	{
		return false;
	}
	TextSnapshotRange? nullable1 = context2.EndTagSnapshotRange;
	// An innermost element with no end tag needs one, so insertion goes ahead.
	if (nullable1 == null)
	{
		return true;
	}
	if (!Method1(nullable1.Value, matchText))
	{
		return true;
	}
	// Walks outward from the parent; the first ancestor whose start tag name differs stops the
	// search with false, and the first same-named ancestor lacking an end tag gives true.
	for (int num1 = context1.ElementHierarchy.Count - 2; num1 >= 0; num1--)
	{
		context2 = context1.ElementHierarchy[num1];
		TextSnapshotRange range1 = context2.StartTagNameSnapshotRange;
		if (range1.Text != matchText)
		{
			return false;
		}
		if (context2.EndTagSnapshotRange == null)
		{
			return true;
		}
	}
	return false;
}
	private static bool hasTargetElement(IXmlContext context)
{
	return context.TargetElement != null;
}
	private static bool Method1(TextSnapshotRange value, string matchText)
{
	// Drops the first two characters and the last one before trimming, so the range must be longer
	// than 3 to hold a name; 3 or fewer never matches.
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
	ITextSnapshotReader reader1 = view.GetReader();
	if (reader1 == null)
	{
		return;
	}
	if (!reader1.IsAtSnapshotStart)
	{
		IToken token1 = reader1.Token;
		if (token1 != null)
		{
			// The Default lexical state handles the StartTagEnd path; StartTag handles only StartTagText tokens; other
			// states insert nothing.
			switch (token1.LexicalStateId)
			{
				case XmlLexicalStateId.Default:
				{
					this.autoCompleteEndTagExpectEqual(view, reader1);
					break;
				}
				case XmlLexicalStateId.StartTag:
				{
					if (token1.Id == XmlTokenId.StartTagText)
					{
						this.autoCompleteEndTagRegular(view, reader1);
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
