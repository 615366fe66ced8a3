/*
 * Tests the outliner and the navigable symbol provider that the XML language registers, both of
 * which read the parse data of a snapshot. Nodes and Describe flatten outlining nodes and symbols
 * into strings of offsets, names and levels. The documents are built with
 * LexingTests.CreateDocument, and the offset rulers in the comments are for checking the expected
 * ranges. Two tests move the text after parsing and check that ranges and offsets are mapped onto
 * the newer snapshot.
 */
using System;
using System.Linq;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Text.Languages.Xml;
using QuaneniaSoftware.Text.Languages.Xml.Implementation;
using QuaneniaSoftware.Text.Parsing;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.Outlining;
using Xunit;

public class OutliningTests
{
	/// <summary>Keeps handing out its first parse data, like a background parser that has not caught up with the edits.</summary>
	private sealed class LaggingParser : IParser
	{
		/// <summary>
		/// Inner is the language's own parser, which produces the first result.
		/// </summary>
		public IParser Inner;
		public IParseData First;
		/// <summary>
		/// The ??= runs the real parser once and then returns that first result for every later
		/// request. This keeps the document's parse data tied to an older snapshot.
		/// </summary>
		public IParseData Parse(IParseRequest request) { return First ??= Inner.Parse(request); }
	}

	/// <summary>Lists the outlining nodes as "start-end top|nested [collapsed content]".</summary>
	private static string[] Nodes(CodeDocument document)
	{
		// Every node is checked to lie on the current snapshot, so ranges from stale parse data
		// must have been translated.
		var source = document.Language.GetService<IOutliner>().GetOutliningSource(document.CurrentSnapshot);
		Assert.All(source.GetNodes(), n => Assert.Same(document.CurrentSnapshot, n.SnapshotRange.Snapshot));
		// IsImplementation is written as "nested" and anything else as "top".
		return source.GetNodes().Select(n => n.SnapshotRange.StartOffset + "-" + n.SnapshotRange.EndOffset + (n.Definition.IsImplementation ? " nested [" : " top [") + n.CollapsedContent + "]").ToArray();
	}

	private static INavigableSymbolSet Symbols(TextSnapshotOffset offset, INavigableSymbol parent = null, INavigableRequestContext context = null)
	{
		// A fresh language each time shows the provider works from the snapshot's own document,
		// not from the language it came from.
		var provider = new XmlSyntaxLanguage().GetService<INavigableSymbolProvider>();
		// Defaults to the symbol-selector context, the only one for which the provider lists
		// symbols.
		return provider.GetSymbols(context ?? NavigableRequestContexts.NavigableSymbolSelector, offset, parent);
	}

	private static INavigableSymbolSet Symbols(CodeDocument document, int offset, INavigableSymbol parent = null)
	{
		return Symbols(new TextSnapshotOffset(document.CurrentSnapshot, offset), parent);
	}

	/// <summary>Lists the symbols as "level:name@navigation start-end".</summary>
	private static string[] Describe(INavigableSymbolSet symbols)
	{
		return symbols.Select(s => {
			var html = (string)s.ContentProvider.GetContent();
			// Content is HTML ending in the symbol's name, so the text after the last '>' is the
			// name. A null navigation offset prints as an empty string after '@'.
			return s.HierarchyLevel + ":" + html.Substring(html.LastIndexOf('>') + 1) + "@" + s.NavigationSnapshotOffset?.Offset + " " + s.SnapshotRange.StartOffset + "-" + s.SnapshotRange.EndOffset;
		}).ToArray();
	}

	[Fact]
	public void ElementsWithContentAndAnEndTagGiveNodes()
	{
		//                                         0          1         2          3         4          5
		//                                         012345678 9012345678901234567 890123456789012345678 90123
		var document = LexingTests.CreateDocument("<r a='1'>\n <b k='x'><c/></b>\n <d/><e>t</e><f></f>\n</r>");

		// A range runs from after the start-tag name to before the end tag's '>'; text-only, empty and self-closed elements give none.
		Assert.Equal(new[] { "2-53 top [ a='1']", "13-27 nested [ k='x']" }, Nodes(document));
		Assert.Equal(AutomaticOutliningUpdateTrigger.ParseDataChanged, document.Language.GetService<IOutliner>().UpdateTrigger);
	}

	[Fact]
	public void UnclosedElementGivesNoNodeButItsChildrenDo()
	{
		//                                         0         1         2         3
		//                                         0123456789012345678901234567890123456789
		var document = LexingTests.CreateDocument("<!--x--><r><u><i><c/></i></r><s><c/></s>");

		// u has no end tag; i below it is still nested (level 2); the second root element is top level.
		Assert.Equal(new[] { "10-28 top []", "16-24 nested []", "31-39 top []" }, Nodes(document));
	}

	[Fact]
	public void CollapsedContentStopsAtTheEndOfTheFirstLine()
	{
		var document = LexingTests.CreateDocument("<r a='1'\n b='2'><c/></r>");

		// The collapsed content stops at the line break, so b='2' on the next line is left out.
		Assert.Equal(new[] { "2-23 top [ a='1']" }, Nodes(document));
	}

	[Fact]
	public void SourceForALaterSnapshotHasTranslatedRanges()
	{
		var language = new XmlSyntaxLanguage();
		// Replacing the parser keeps parse data on the first snapshot while the edits go on.
		language.RegisterService<IParser>(new LaggingParser { Inner = language.GetService<IParser>() });
		var document = new CodeDocument("<r>\n<b><c/></b>\n</r>") { Language = language };
		Assert.Equal(new[] { "2-19 top []", "6-14 nested []" }, Nodes(document));

		document.InsertText(TextChangeTypes.Typing, 0, "<!---->");
		// Offset 18 is just before "</b>" after the first insert. Node b (13-21 after the
		// 7-character shift) grows to 13-25, and r (9-26) grows to 9-30.
		document.InsertText(TextChangeTypes.Typing, 18, "<d/>");

		Assert.NotSame(document.CurrentSnapshot, ((IXmlParseData)document.ParseData).Snapshot);
		// The translated nodes must match those of a document parsed from the current text.
		Assert.Equal(Nodes(LexingTests.CreateDocument(document.CurrentSnapshot.Text)), Nodes(document));
		Assert.Equal(new[] { "9-30 top []", "13-25 nested []" }, Nodes(document));
	}

	[Fact]
	public void NoSourceWithoutParseData()
	{
		var outliner = new XmlSyntaxLanguage().GetService<IOutliner>();

		// A null snapshot, a document with no language, and a language with no XML parse data all
		// give a null source.
		Assert.Null(outliner.GetOutliningSource(null));
		Assert.Null(outliner.GetOutliningSource(new CodeDocument("<r><c/></r>").CurrentSnapshot));
		Assert.Null(outliner.GetOutliningSource(new CodeDocument("<r><c/></r>") { Language = new SyntaxLanguage("x") }.CurrentSnapshot));
	}

	[Fact]
	public void SymbolsFollowThePathToTheOffsetWithTheSiblingsAtEachLevel()
	{
		//                                         0          1         2         3           4
		//                                         012345678 901234567890123456789012 345678 90123
		var document = LexingTests.CreateDocument("<r a='1'>\n <b><c/><d><e/></d></b>\n <f/>\n</r>");

		var symbols = Symbols(document, 19);

		// IsPartial is true because only the path to the offset and the siblings along it are
		// listed, not the whole tree.
		Assert.True(symbols.IsPartial);
		// Offset 19 is inside d, so d's child e is listed while c's and f's subtrees are not.
		// Navigation offsets point at each name, one past the '<'.
		Assert.Equal(new[] { "0:r@1 0-44", "1:b@12 11-33", "2:c@15 14-18", "2:d@19 18-29", "3:e@22 21-25", "1:f@36 35-39" }, Describe(symbols));
		Assert.Equal("<img src=\"res://Xml/Element.png\" /> <span>r", symbols.First().ContentProvider.GetContent());
	}

	[Theory]
	[InlineData(3)]  // on a comment
	[InlineData(26)] // on no node at all
	public void OutsideEveryElementTheTopLevelElementsAndOneLevelBelowAreListed(int offset)
	{
		//                                         0         1         2          3
		//                                         01234567890123456789012345 67890
		var document = LexingTests.CreateDocument("<!--x--><r><i><j/></i></r>\n<s/>");

		// r's children are listed one level deep, but i's child j is not.
		Assert.Equal(new[] { "0:r@9 8-26", "1:i@12 11-22", "0:s@28 27-31" }, Describe(Symbols(document, offset)));
	}

	[Fact]
	public void OffsetOfAnEarlierSnapshotIsTranslated()
	{
		var document = LexingTests.CreateDocument("<r><b><c/></b></r>");
		var offset = new TextSnapshotOffset(document.CurrentSnapshot, 4);

		// Inserts 11 characters at 3, so old offset 4 inside b maps to 15.
		document.InsertText(TextChangeTypes.Typing, 3, "<a><x/></a>");

		// Offset 4 on the new text is inside a, whose child x would be listed instead of b's child c.
		Assert.Equal(new[] { "0:r@1 0-29", "1:a@4 3-14", "1:b@15 14-25", "2:c@18 17-21" }, Describe(Symbols(offset)));
	}

	[Fact]
	public void ParentSymbolGivesTheElementAndItsAttributes()
	{
		//                                         0         1         2
		//                                         0123456789012345678901
		var document = LexingTests.CreateDocument("<r a='1' b=''><c/></r>");
		var path = Symbols(document, 1).ToArray();

		// With r as the parent, the set lists r at level 0 followed by its attributes at level 1.
		// It is not partial.
		var children = Symbols(document, 1, path[0]);

		Assert.False(children.IsPartial);
		Assert.Equal(new[] { "0:r@1 0-22", "1:a@3 3-8", "1:b@9 9-13" }, Describe(children));
		Assert.Equal("<img src=\"res://Xml/ElementAttribute.png\" /> <span>a", children.ElementAt(1).ContentProvider.GetContent());
		// An attribute as parent finds no element; without a navigation offset the range start is used.
		Assert.Empty(Symbols(document, 1, children.ElementAt(1)));
		// The parent here has a range but no navigation offset. Its range start 14 finds c, so c's
		// one-entry set is returned.
		Assert.Equal(new[] { "0:c@15 14-18" }, Describe(Symbols(document, 1, new NavigableSymbol { SnapshotRange = path[1].SnapshotRange })));
	}

	[Fact]
	public void OtherContextOrNoParseDataGivesAnEmptySet()
	{
		var document = LexingTests.CreateDocument("<r><c/></r>");

		// The document-outline context is not served, so an empty, non-partial set comes back.
		var outline = Symbols(new TextSnapshotOffset(document.CurrentSnapshot, 1), null, NavigableRequestContexts.DocumentOutline);
		Assert.Empty(outline);
		Assert.False(outline.IsPartial);
		// A document with no language has no parse data, which again gives an empty set.
		Assert.Empty(Symbols(new CodeDocument("<r><c/></r>"), 1));
	}

	[Fact]
	public void InvalidArgumentsThrow()
	{
		var document = LexingTests.CreateDocument("<r/>");
		var provider = document.Language.GetService<INavigableSymbolProvider>();

		Assert.Throws<ArgumentNullException>(() => provider.GetSymbols(null, new TextSnapshotOffset(document.CurrentSnapshot, 1), null));
		// Offset 5 is past the end of the four-character text "<r/>".
		Assert.Throws<ArgumentOutOfRangeException>(() => provider.GetSymbols(NavigableRequestContexts.NavigableSymbolSelector, new TextSnapshotOffset(document.CurrentSnapshot, 5), null));
	}
}
