/*
 * Tests the schema-aware context, completion and quick-info features of the XML language. Open is
 * the shared fixture: it loads the test schemas into a resolver, registers it on a new language
 * and places the caret at the '|'. DescribeContext and DescribeCompletion flatten what the context
 * factory and a completion session produce into one compact string per case. Tests that commit or
 * cancel sessions type into the view and then read back the document text or the remaining
 * sessions.
 */
using System;
using System.Linq;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Text.Languages.Xml;
using QuaneniaSoftware.Text.Languages.Xml.Implementation;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using Xunit;

public class IntelliPromptTests
{
	/// <summary>
	/// Provides the cases the tests rely on: an abstract head whose substitution members circle and
	/// square are offered in its place, the enumerations size and color, documentation on root and
	/// color for quick info, and the global attribute lang used through a ref.
	/// </summary>
	private const string Schema = @"<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' targetNamespace='urn:t' xmlns='urn:t' elementFormDefault='qualified'>
<xs:attribute name='lang' type='xs:language'/>
<xs:element name='root'><xs:annotation><xs:documentation>The root.</xs:documentation></xs:annotation><xs:complexType><xs:sequence>
 <xs:element ref='shape' maxOccurs='unbounded'/>
 <xs:element name='size' minOccurs='0'><xs:simpleType><xs:restriction base='xs:string'><xs:enumeration value='small'/><xs:enumeration value='large'/></xs:restriction></xs:simpleType></xs:element>
</xs:sequence>
<xs:attribute name='visible' type='xs:boolean'/>
<xs:attribute name='color'><xs:annotation><xs:documentation>Fill &amp; line.</xs:documentation></xs:annotation><xs:simpleType><xs:restriction base='xs:string'><xs:enumeration value='red'/><xs:enumeration value='blue'/></xs:restriction></xs:simpleType></xs:attribute>
<xs:attribute ref='lang'/>
</xs:complexType></xs:element>
<xs:element name='shape' abstract='true'/>
<xs:element name='circle' substitutionGroup='shape' type='xs:string'/>
<xs:element name='square' substitutionGroup='shape'/>
</xs:schema>";

	/// <summary>
	/// A second target namespace with one global element. Completion at the document root offers it
	/// with an xmlns declaration, because urn:o is not declared there.
	/// </summary>
	private const string OtherSchema = "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' targetNamespace='urn:o'><xs:element name='other'/></xs:schema>";

	/// <summary>
	/// Used only for the unclosed start tag test. It gives book two attributes and follows book
	/// with a sibling note element.
	/// </summary>
	private const string LibrarySchema = @"<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' targetNamespace='urn:t' elementFormDefault='qualified'>
<xs:element name='library'><xs:complexType><xs:sequence>
 <xs:element name='book' maxOccurs='unbounded'><xs:complexType><xs:attribute name='isbn'/><xs:attribute name='lang'/></xs:complexType></xs:element>
 <xs:element name='note'/>
</xs:sequence></xs:complexType></xs:element>
</xs:schema>";

	/// <summary>Opens the text, less its '|', in an editor with the caret where the '|' was.</summary>
	internal static SyntaxEditor Open(string text, bool withSchema = true, string schema = Schema)
	{
		// A fresh language per call keeps registered services from leaking between tests.
		var language = new XmlSyntaxLanguage();
		if (withSchema) {
			var resolver = new XmlSchemaResolver();
			resolver.AddSchemaFromString(schema);
			resolver.AddSchemaFromString(OtherSchema);
			// With urn:t as default namespace, unprefixed elements without an xmlns resolve
			// against Schema, which is why the expectations read urn:t:root.
			resolver.DefaultNamespace = "urn:t";
			language.RegisterXmlSchemaResolver(resolver);
		}
		// Every '|' is stripped, but only the first one sets the caret.
		var editor = new SyntaxEditor(new CodeDocument(text.Replace("|", string.Empty)) { Language = language });
		// IndexOf gives -1 when the text has no '|', so Max puts the caret at offset 0.
		int caret = Math.Max(0, text.IndexOf('|'));
		editor.ActiveView.Select(caret, caret);
		return editor;
	}

	private static string DescribeContext(string text, bool withSchema = true)
	{
		var editor = Open(text, withSchema);
		var context = new XmlContextFactory().CreateContext(editor.ActiveView.Selection.EndSnapshotOffset);
		// Writes a name as "namespace:local", or just the local name when the namespace is empty.
		// That is why schema-free names like root/a carry no prefix.
		Func<string, string, string> name = (ns, local) => (string.IsNullOrEmpty(ns) ? string.Empty : ns + ":") + local;
		Func<IXmlElementContext, string> element = e => name(e.Namespace, e.Name) + (e.SchemaElement != null ? "*" : string.Empty);
		return string.Join(" ", new[] {
			context.Type + " [" + context.InitializationSnapshotRange.Value.Text + "]",
			string.Join("/", context.ElementHierarchy?.Select(element) ?? new string[0]),
			(context.TargetElement != null) ? "<" + element(context.TargetElement) : null,
			(context.TargetAttribute != null) ? "@" + name(context.TargetAttribute.Namespace, context.TargetAttribute.Name) + (context.TargetAttribute.SchemaAttribute != null ? "*" : string.Empty) : null,
		}.Where(part => !string.IsNullOrEmpty(part)));
	}

	/// <summary>
	/// Returns null when no session stays open, either because none was offered or because a single
	/// item was committed at once. SingleOrDefault would throw if two completion sessions were
	/// open.
	/// </summary>
	private static CompletionSession RequestCompletion(SyntaxEditor editor)
	{
		editor.ActiveView.RequestCompletionSession();
		return editor.IntelliPrompt.Sessions.OfType<CompletionSession>().SingleOrDefault();
	}

	private static string DescribeCompletion(string text)
	{
		var session = RequestCompletion(Open(text));
		// Joins the items' AutoCompletePreText values in list order. This text holds the inserted
		// extras, such as ="" or an xmlns, that plain item text lacks.
		return (session == null) ? null : string.Join(", ", session.Items.Select(i => i.AutoCompletePreText));
	}

	/// <summary>
	/// The range in brackets is the token text the context was initialized from. It is empty when
	/// the caret is on no name or value, as after a bare '&lt;' or "&lt;/".
	/// </summary>
	[Theory]
	[InlineData("<root>\n  |<circle/>\n</root>", "Default [] urn:t:root*")]
	[InlineData("<root>\n  <|\n</root>", "StartTagName [] urn:t:root*")]
	[InlineData("<root>\n  <ci|rcle/>\n</root>", "StartTagName [circle] urn:t:root* <urn:t:circle*")]
	[InlineData("<root co|lor=\"red\"/>", "StartTagAttributeName [color] <urn:t:root* @color*")]
	[InlineData("<root color=\"r|ed\"/>", "StartTagAttributeValue [red] <urn:t:root* @color*")]
	[InlineData("<root lang=\"|\"/>", "StartTagAttributeValue [] <urn:t:root* @lang")]
	[InlineData("<root xmlns:o=\"urn:o\"><o:other a|=\"\"/></root>", "StartTagAttributeName [a] urn:t:root* <urn:o:other @a")]
	[InlineData("<root>\n  <size>s</|\n</root>", "EndTagName [] urn:t:root*/urn:t:size*")]
	public void ContextDescribesTheOffset(string text, string expected)
	{
		Assert.Equal(expected, DescribeContext(text));
	}

	[Fact]
	public void ContextWithoutSchemaHasNoSchemaItems()
	{
		Assert.Equal("Default [] root/a", DescribeContext("<root><a>|</a></root>", false));
		// With no resolver the hierarchy still records prefix, namespace and name, taken from the
		// document's own xmlns declarations.
		var editor = Open("<root xmlns:p=\"urn:p\"><p:a>|</p:a></root>", false);
		var context = new XmlContextFactory().CreateContext(editor.ActiveView.Selection.EndSnapshotOffset);
		Assert.Null(context.SchemaResolver);
		Assert.Equal(("p", "urn:p", "a"), (context.ElementHierarchy[1].NamespacePrefix, context.ElementHierarchy[1].Namespace, context.ElementHierarchy[1].Name));
		// NamespaceDeclarations maps a namespace URI to its prefix, not the prefix to the URI.
		Assert.Equal("p", context.NamespaceDeclarations["urn:p"]);
	}

	[Fact]
	public void ContextsAtOffsetsInOneRangeAreEqual()
	{
		var editor = Open("<root color=\"red\"/>");
		var factory = new XmlContextFactory();
		// Offsets 7 and 9 both fall inside the attribute name "color", which spans 6-10.
		var first = factory.CreateContext(new TextSnapshotOffset(editor.Document.CurrentSnapshot, 7));
		var second = factory.CreateContext(new TextSnapshotOffset(editor.Document.CurrentSnapshot, 9));
		Assert.Equal(first, second);
		// The set holding one entry shows that equal contexts also hash alike.
		Assert.Single(new System.Collections.Generic.HashSet<IXmlContext> { first, second });
	}

	/// <summary>
	/// Each expectation lists AutoCompletePreText values. A leading '&lt;' is present only when the
	/// caret is not already after a '&lt;'. A null expectation means no session opened.
	/// </summary>
	[Theory]
	// Child elements, a substitution group's members but not its abstract head; comments everywhere, CDATA where text may go
	[InlineData("<root>\n  |\n</root>", "<!--, <circle, <size, <square")]
	[InlineData("<root>\n  <|\n</root>", "!--, circle, size, square")]
	[InlineData("<root><size>|</size></root>", "large, small")]
	[InlineData("<root><circle>|</circle></root>", "<!--, <CDATA")]
	// Global elements, with an xmlns for a namespace not declared
	[InlineData("|", "<!--, <circle, <other (xmlns=\"urn:o\"), <root, <square")]
	[InlineData("<t:root xmlns:t=\"urn:t\">|</t:root>", "<!--, <t:circle, <t:size, <t:square")]
	// The end tag of the innermost open element
	[InlineData("<root>\n  |", "<!--, </root>, <circle, <size, <square")]
	[InlineData("<root>\n<circle>\n<|\n</root>", "!--, /circle>, CDATA")]
	// Attributes not yet there, bare where an '=' follows
	[InlineData("<root visible=\"true\" |/>", "color=\"\", lang=\"\"")]
	[InlineData("<root c|=\"red\"/>", "color, lang, visible")]
	// Attribute values
	[InlineData("<root visible=\"|\"/>", "false, true")]
	[InlineData("<root color=\"|\"/>", "blue, red")]
	[InlineData("<root x=\"|\"/>", null)]
	public void CompletionOffersWhatTheContextAllows(string text, string expected)
	{
		Assert.Equal(expected, DescribeCompletion(text));
	}

	[Fact]
	public void StartTagWithoutItsEndDescribesItsOwnElement()
	{
		// The start tag ends at the next '<', whether a start or an end tag follows
		foreach (var text in new[] { "<library>\n  <book |\n  <note/>\n</library>", "<library>\n  <book |\n</library>" }) {
			var editor = Open(text, schema: LibrarySchema);
			Assert.Equal("book", new XmlContextFactory().CreateContext(editor.ActiveView.Selection.EndSnapshotOffset).TargetElement.Name);
			Assert.Equal("isbn=\"\", lang=\"\"", string.Join(", ", RequestCompletion(editor).Items.Select(i => i.AutoCompletePreText)));
		}
		var view = Open("<library>\n  <book isbn='1'\n  <note/>\n</library>", schema: LibrarySchema).ActiveView;
		// Offset 14 falls inside "book": '<' sits at 12 and 'b' at 13.
		Assert.True(view.RequestQuickInfoSession(14));
		Assert.Contains(">Element</color></b><offset x='5'/>book</offset>", (string)view.SyntaxEditor.IntelliPrompt.Sessions.OfType<QuickInfoSession>().Single().Content);
	}

	[Fact]
	public void CompletionCommitsIntoTheDocument()
	{
		// An end tag after "</" is put in at once when it is the only item
		var editor = Open("<root>\n<size>\n</|\n</root>");
		// The single candidate </size> is inserted directly, so no session remains for
		// RequestCompletion to return.
		Assert.Null(RequestCompletion(editor));
		Assert.Equal("<root>\n<size>\n</size>\n</root>", editor.Document.CurrentSnapshot.Text);

		editor = Open("<root>\n  <s|\n</root>");
		var session = RequestCompletion(editor);
		// The first prefix match is selected. Typing q narrows it to square, and Enter commits the
		// name with no line break.
		Assert.Equal(("size", CompletionSelectionState.Selected), (session.Selection.Item.Text, session.Selection.State));
		editor.ActiveView.TypeText("q");
		Assert.Equal(("square", CompletionSelectionState.Selected), (session.Selection.Item.Text, session.Selection.State));
		editor.ActiveView.PressEnter();
		Assert.Equal("<root>\n  <square\n</root>", editor.Document.CurrentSnapshot.Text);
		Assert.Empty(editor.IntelliPrompt.Sessions);
	}

	[Fact]
	public void TypedQuotesAndTagEndsCommitOrCancelAttributeCompletion()
	{
		// A quote commits a selected item and is swallowed when the item ends with one
		var editor = Open("<root v|/>");
		RequestCompletion(editor);
		// Committing visible inserts visible="" and the typed quote is absorbed, so the text shows
		// only one pair of quotes.
		editor.ActiveView.TypeText("\"");
		Assert.Equal("<root visible=\"\"/>", editor.Document.CurrentSnapshot.Text);

		// With nothing selected the quote cancels the session and is typed
		editor = Open("<root |/>");
		// Clearing the selection leaves nothing to commit.
		RequestCompletion(editor).Selection = null;
		editor.ActiveView.TypeText("\"");
		Assert.Equal("<root \"/>", editor.Document.CurrentSnapshot.Text);
		Assert.Empty(editor.IntelliPrompt.Sessions);

		// '>' among attributes commits the selected item and is typed after it, and cancels otherwise
		editor = Open("<root c|\n");
		RequestCompletion(editor);
		editor.ActiveView.TypeText(">");
		// A '>' commits color and its empty value, then lands after the closing quote.
		Assert.Equal("<root color=\"\">\n", editor.Document.CurrentSnapshot.Text);
		editor = Open("<root |/>");
		RequestCompletion(editor).Selection = null;
		editor.ActiveView.TypeText(">");
		Assert.Equal("<root >/>", editor.Document.CurrentSnapshot.Text);

		// Elsewhere '>' is handled as any other character
		editor = Open("<root>\n  <s|\n</root>");
		RequestCompletion(editor);
		editor.ActiveView.TypeText(">");
		// In an element name, '>' commits size as a normal character would and is typed after it.
		Assert.Equal("<root>\n  <size>\n</root>", editor.Document.CurrentSnapshot.Text);
	}

	[Fact]
	public void QuickInfoDescribesElementsAndAttributes()
	{
		var editor = Open("<root color=\"red\">\n  <circle/>\n</root>");
		var view = editor.ActiveView;

		// Offset 27 is in "circle" (22-27). The session range 22-28 covers exactly that name.
		Assert.True(view.RequestQuickInfoSession(27));
		var session = editor.IntelliPrompt.Sessions.OfType<QuickInfoSession>().Single();
		var content = (string)session.Content;
		Assert.Equal(new TextRange(22, 28), session.TextRange);
		Assert.Contains(">Element</color></b><offset x='5'/>circle</offset>", content);
		Assert.Contains(">Namespace</color></b><offset x='5'/>urn:t</offset>", content);
		Assert.Contains("Ancestor Element Hierarchy</b></offset><offset x='4'/><b><color web='#800000'>root</color>", content);
		editor.IntelliPrompt.Sessions.Clear();

		// Offset 3 is in "root", whose schema documentation is shown.
		Assert.True(view.RequestQuickInfoSession(3));
		Assert.Contains("The root.", (string)editor.IntelliPrompt.Sessions.OfType<QuickInfoSession>().Single().Content);
		editor.IntelliPrompt.Sessions.Clear();

		// The attribute's text is built from hidden strings, empty with the stand-in, around the names
		Assert.True(view.RequestQuickInfoSession(8));
		content = (string)editor.IntelliPrompt.Sessions.OfType<QuickInfoSession>().Single().Content;
		Assert.StartsWith("#0000FFAttributecolor#808080Namespaceurn:t", content);
		Assert.Contains("Fill &amp; line.", content);
		Assert.EndsWith("Parent Element#800000root", content);
		editor.IntelliPrompt.Sessions.Clear();

		// No session in content or in an attribute value
		Assert.False(view.RequestQuickInfoSession(19));
		Assert.False(view.RequestQuickInfoSession(14));
		Assert.Empty(editor.IntelliPrompt.Sessions);
	}
}
