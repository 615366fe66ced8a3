/*
 * Tests the XML editing features by driving an editor the way a user would. Each test builds an
 * editor through IntelliPromptTests.Open, where a '|' in the text marks the caret. It then types,
 * presses Enter or runs a command, and compares the resulting text. The two helpers write the
 * caret or selection back into the snapshot text, so one string states both content and position.
 * Most tests pass false to Open, so no schema resolver is registered and only the schema-free
 * behaviour is checked.
 */
using System;
using System.Linq;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Languages.Xml;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt;
using Xunit;

public class EditingTests
{
	/// <summary>
	/// Inserts '|' at the selection's end offset, the same marker Open consumes, so an expected
	/// string reads like a test input.
	/// </summary>
	private static string TextWithCaret(SyntaxEditor editor)
	{
		return editor.Document.CurrentSnapshot.Text.Insert(editor.ActiveView.Selection.EndOffset, "|");
	}

	private static string TextWithSelection(SyntaxEditor editor)
	{
		var view = editor.ActiveView;
		// The ']' goes in first, at the end offset. Inserting '[' first would push the end one
		// place right and put ']' inside the selection. For a selection 7-11, ']' goes at 11 and
		// then '[' at 7, which stays correct.
		return editor.Document.CurrentSnapshot.Text.Insert(view.Selection.EndOffset, "]").Insert(view.Selection.StartOffset, "[");
	}

	/// <summary>
	/// Checks only whether a completion session exists after the keystroke, not what it offers. A
	/// quote typed after '=' opens completion for the new empty value, while a letter typed inside
	/// a value does not.
	/// </summary>
	[Theory]
	// An attribute's first letter, before '>' or white space, after white space
	[InlineData("<root |>", "c", true)]
	[InlineData("<root visible=\"true\" | lang=\"en\">", "c", true)]
	[InlineData("<root c|>", "o", false)]
	[InlineData("<root>|</root>", "c", false)]
	// A quote typed before a quote makes an empty attribute value
	[InlineData("<root color=|\"/>", "\"", true)]
	[InlineData("<root color=\"|\"/>", "r", false)]
	// The hidden strings of the other triggers are empty with the stand-in, so no typed text is one of them
	[InlineData("<root>\n  |\n</root>", "<", false)]
	public void TypingOpensCompletion(string text, string typed, bool opens)
	{
		var editor = IntelliPromptTests.Open(text);
		editor.ActiveView.TypeText(typed);
		Assert.Equal(opens, editor.IntelliPrompt.Sessions.Contains(IntelliPromptSessionTypes.Completion));
	}

	/// <summary>
	/// Each case types one character and then calls AutoComplete explicitly. The end tag goes right
	/// after the caret, even when a foreign end tag such as &lt;/b&gt; follows. Typing '/' after a
	/// space self-closes the tag.
	/// </summary>
	[Theory]
	[InlineData("<root><a|</root>", ">", "<root><a>|</a></root>")]
	[InlineData("<root>\n  <b:a x=\"1\"|\n</root>", ">", "<root>\n  <b:a x=\"1\">|</b:a>\n</root>")]
	[InlineData("<root><a|</a></root>", ">", "<root><a>|</a></root>")]
	[InlineData("<root><a|<b/></a></root>", ">", "<root><a>|<b/></a></root>")]
	[InlineData("<root><a|</b></root>", ">", "<root><a>|</a></b></root>")]
	[InlineData("<root><a |\n</root>", "/", "<root><a />|\n</root>")]
	[InlineData("<root><a/|\n</root>", ">", "<root><a/>|\n</root>")]
	public void EndTagAutoCompleterClosesTags(string text, string typed, string expected)
	{
		// No schema is registered, so the end tag comes from the typed start tag's own name,
		// including a prefix such as b:a.
		var editor = IntelliPromptTests.Open(text, false);
		// The auto-completer is taken from the language before typing, and the same instance is
		// used for the null-argument check.
		var autoCompleter = editor.Document.Language.GetXmlEndTagAutoCompleter();
		editor.ActiveView.TypeText(typed);
		autoCompleter.AutoComplete(editor.ActiveView);
		Assert.Equal(expected, TextWithCaret(editor));
		Assert.Throws<ArgumentNullException>(() => autoCompleter.AutoComplete(null));
	}

	/// <summary>
	/// The expected amount comes from the line above the caret. An open start tag raises it, while
	/// a self-closed or closed element and a comment leave it at that line's own indent.
	/// </summary>
	[Theory]
	[InlineData("<root>\n  <a>\n|", 6)]
	[InlineData("<root>\n  <a/>\n|", 2)]
	[InlineData("<root>\n  <a></a>\n|", 2)]
	[InlineData("<root>\n    <!-- c -->\n|", 4)]
	[InlineData("text\n|", 3)]
	public void IndentProviderIndentsByTheTagsBefore(string text, int amount)
	{
		var editor = IntelliPromptTests.Open(text, false);
		var provider = editor.Document.Language.GetService<IIndentProvider>();
		Assert.Equal(IndentMode.Smart, provider.Mode);
		Assert.Equal(amount, provider.GetIndentAmount(editor.ActiveView.Selection.EndSnapshotOffset, 3));
	}

	[Fact]
	public void EnterBetweenTagsPutsTheEndTagOnItsOwnLine()
	{
		var editor = IntelliPromptTests.Open("<root>\n  <a>|</a>\n</root>", false);
		// With tab conversion on, the caret line and the moved end tag are indented with spaces.
		// Every inserted line break is "\r\n", although the document itself uses "\n".
		editor.Document.AutoConvertTabsToSpaces = true;
		editor.ActiveView.PressEnter();
		Assert.Equal("<root>\n  <a>\r\n      |\r\n  </a>\n</root>", TextWithCaret(editor));

		// Elsewhere only the new line is indented, here with a tab and spaces
		editor = IntelliPromptTests.Open("<root>\n  <a>|x</a>\n</root>", false);
		editor.ActiveView.PressEnter();
		// Without conversion the indent of the new line mixes a tab with spaces, and the following
		// text x</a> moves down with it.
		Assert.Equal("<root>\n  <a>\r\n\t  |x</a>\n</root>", TextWithCaret(editor));

		// After the last start tag at the document's end no end tag follows, so only the indented new line is put in
		editor = IntelliPromptTests.Open("<root>|", false);
		editor.ActiveView.PressEnter();
		Assert.Equal("<root>\r\n\t|", TextWithCaret(editor));
	}

	[Fact]
	public void LineCommenterCommentsAndUncomments()
	{
		var editor = IntelliPromptTests.Open("<root>\n  <a/>|\n</root>", false);
		editor.ActiveView.CommentLines();
		Assert.Equal("<root>\n  <!--<a/>-->\n</root>", editor.Document.CurrentSnapshot.Text);

		// Offset 13 is just after "<!--" on the commented second line, so only that line is
		// uncommented.
		editor.ActiveView.Select(13, 13);
		editor.ActiveView.UncommentLines();
		Assert.Equal("<root>\n  <a/>\n</root>", editor.Document.CurrentSnapshot.Text);

		// Offsets 0-13 span "<root>" through the end of "<a/>". One comment then wraps both lines
		// instead of one comment per line.
		editor.ActiveView.Select(0, 13);
		editor.ActiveView.CommentLines();
		Assert.Equal("<!--<root>\n  <a/>-->\n</root>", editor.Document.CurrentSnapshot.Text);
		// The selection grows to 20 because the inserted "<!--" and "-->" add 7 characters to the
		// span.
		editor.ActiveView.Select(0, 20);
		editor.ActiveView.UncommentLines();
		Assert.Equal("<root>\n  <a/>\n</root>", editor.Document.CurrentSnapshot.Text);

		// An unclosed comment is uncommented up to its last text
		editor.Document.SetText("<r/><!-- x");
		// Offset 9 is on the 'x' after the unclosed "<!--". Uncommenting removes the opener and
		// keeps the space before x.
		editor.ActiveView.Select(9, 9);
		editor.ActiveView.UncommentLines();
		Assert.Equal("<r/> x", editor.Document.CurrentSnapshot.Text);
	}

	[Fact]
	public void CodeBlockSelectionGrowsStepByStep()
	{
		// Each SelectBlock call widens the selection one step and returns whether it changed it.
		var editor = IntelliPromptTests.Open("<root><item a=\"1\" b=\"2\"><x/></item></root>", false);
		var view = editor.ActiveView;
		// Offset 8 is inside "item", so the first step selects the tag name and the second the
		// whole element.
		view.Select(8, 8);
		Assert.True(view.SelectBlock());
		Assert.Equal("<root><[item] a=\"1\" b=\"2\"><x/></item></root>", TextWithSelection(editor));
		view.SelectBlock();
		Assert.Equal("<root>[<item a=\"1\" b=\"2\"><x/></item>]</root>", TextWithSelection(editor));

		// Offset 16 is the closing quote of a="1". The steps go attribute, all attributes,
		// element, then the root element.
		view.Select(16, 16);
		view.SelectBlock();
		Assert.Equal("<root><item [a=\"1\"] b=\"2\"><x/></item></root>", TextWithSelection(editor));
		view.SelectBlock();
		Assert.Equal("<root><item [a=\"1\" b=\"2\"]><x/></item></root>", TextWithSelection(editor));
		view.SelectBlock();
		Assert.Equal("<root>[<item a=\"1\" b=\"2\"><x/></item>]</root>", TextWithSelection(editor));
		view.SelectBlock();
		Assert.Equal("[<root><item a=\"1\" b=\"2\"><x/></item></root>]", TextWithSelection(editor));
	}
}
