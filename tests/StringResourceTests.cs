/*
 * These tests check the string resource classes of the text and editor XML parts: lookup by name,
 * and custom strings that override a resource and take format arguments. Custom strings are shared
 * state, so every test that sets one removes it in a finally block. Each test then confirms the
 * default text is back.
 */
using Xunit;
using EditorSR = QuaneniaSoftware.Products.SyntaxEditor.Addons.Xml.SR;
using EditorSRName = QuaneniaSoftware.Products.SyntaxEditor.Addons.Xml.SRName;
using TextSR = QuaneniaSoftware.Products.Text.Addons.Xml.SR;
using TextSRName = QuaneniaSoftware.Products.Text.Addons.Xml.SRName;

// All tests that read or set custom strings stay in this one class, so they never run in parallel.
public class StringResourceTests
{
	[Fact]
	public void GetString_ReturnsResourceTextOfBothParts()
	{
		Assert.Equal("A root element is required.", TextSR.GetString(TextSRName.ParseErrorNoRootElement));
		Assert.Equal("Expecting CDATA section delimiter \"<![CDATA[\".", TextSR.GetString(TextSRName.TerminalCDataStartDelimiterErrorAlias));
		Assert.Equal("CDATA Section", EditorSR.GetString(EditorSRName.IntelliPromptPopupContentCDataSection));
	}

	[Fact]
	public void TextCustomString_OverridesAndFormatsUntilRemoved()
	{
		// The member's name serves as the string key, so the same key also works with
		// GetString(string).
		const string name = nameof(TextSRName.TerminalDocTypeDeclarationInternalSubsetStartDelimiterErrorAlias);
		try
		{
			TextSR.SetCustomString(name, "Expecting {0}.");
			Assert.True(TextSR.ContainsCustomString(name));
			Assert.Equal("Expecting {0}.", TextSR.GetCustomString(name));
			// The argument fills {0} of the custom string, not of the resource text.
			Assert.Equal("Expecting \"[\".", TextSR.GetString(TextSRName.TerminalDocTypeDeclarationInternalSubsetStartDelimiterErrorAlias, "\"[\""));
			// Custom strings are kept separately per class, so setting one on the text part leaves
			// the editor part unchanged.
			Assert.False(EditorSR.ContainsCustomString(name));
		}
		finally
		{
			TextSR.RemoveCustomString(name);
		}
		Assert.False(TextSR.ContainsCustomString(name));
		Assert.Null(TextSR.GetCustomString(name));
		Assert.Equal("Expecting DOCTYPE declaration internal subset start delimiter \"]\".", TextSR.GetString(name));
	}

	[Fact]
	public void EditorCustomString_OverridesAndFormatsUntilRemoved()
	{
		const string name = nameof(EditorSRName.IntelliPromptPopupContentNamespacePrefix);
		try
		{
			EditorSR.SetCustomString(name, "Prefix {0}");
			Assert.Equal("Prefix {0}", EditorSR.GetCustomString(name));
			Assert.Equal("Prefix x", EditorSR.GetString(EditorSRName.IntelliPromptPopupContentNamespacePrefix, "x"));
		}
		finally
		{
			EditorSR.RemoveCustomString(name);
		}
		Assert.False(EditorSR.ContainsCustomString(name));
		// Once the custom string is removed, lookup by name falls back to the resource text.
		Assert.Equal("Namespace Prefix", EditorSR.GetString(EditorSRName.IntelliPromptPopupContentNamespacePrefix));
	}
}
