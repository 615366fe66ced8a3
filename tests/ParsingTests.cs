/*
 * These tests check that XML text in a code document is parsed into an AST with exact offsets,
 * that malformed text yields positioned error messages, and that a registered validator adds
 * schema or DTD errors. Parse and DescribeErrors give each test one view of a document's parse
 * data. DescribeErrors turns the error list into a single string, so each expected value also
 * fixes the order in which errors are reported. CreateValidatedDocument builds a language with the
 * schema resolver and validator registered, and only then attaches it to a new document.
 */
using System;
using System.Linq;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Text.Languages.Xml;
using QuaneniaSoftware.Text.Languages.Xml.Ast.Implementation;
using QuaneniaSoftware.Text.Languages.Xml.Implementation;
using QuaneniaSoftware.Text.Parsing;
using Xunit;

public class ParsingTests
{
	/// <summary>
	/// Root r in urn:t allows any number of empty 'a' children and an int attribute n, so the
	/// validator tests can trigger two errors: n="x" is not an int, and 'b' is not an allowed
	/// child.
	/// </summary>
	internal const string Schema = @"<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' targetNamespace='urn:t' xmlns='urn:t' elementFormDefault='qualified'>
<xs:element name='r'><xs:complexType><xs:sequence><xs:element name='a' minOccurs='0' maxOccurs='unbounded'/></xs:sequence><xs:attribute name='n' type='xs:int'/></xs:complexType></xs:element></xs:schema>";

	private static IXmlParseData Parse(string text)
	{
		// The cast assumes the XML language's parse data and throws if a document gives another
		// kind.
		return (IXmlParseData)LexingTests.CreateDocument(text).ParseData;
	}

	private static string DescribeErrors(IXmlParseData parseData)
	{
		// Lines and characters are zero-based and the end is exclusive, so "0,4-0,5 Expecting '>'
		// delimiter." covers one character, the fifth on the first line.
		return string.Join("|", parseData.Errors.Select(e => e.PositionRange.StartPosition.Line + "," + e.PositionRange.StartPosition.Character + "-" + e.PositionRange.EndPosition.Line + "," + e.PositionRange.EndPosition.Character + " " + e.Description));
	}

	private static CodeDocument CreateValidatedDocument(XmlValidationMode mode)
	{
		var language = new XmlSyntaxLanguage();
		var resolver = new XmlSchemaResolver();
		resolver.LoadSchemaFromString(Schema);
		language.RegisterXmlSchemaResolver(resolver);
		language.RegisterXmlValidator(new XmlValidator { Mode = mode });
		return new CodeDocument() { Language = language };
	}

	[Fact]
	public void DocumentParsesIntoTheAst()
	{
		//                      0         1         2         3         4         5         6
		//                      0123456789012345678901234567890123456789012345678901234567890123456789
		var parseData = Parse("<?xml version=\"1.0\"?><!--c--><r a=\"1\" b=''>t<x/><!--d--><![CDATA[e]]><?p?></r>");

		// Traced offsets: the declaration spans 0-21 and the comment 21-29, so '<r' starts at 29,
		// and '</r>' at 74-78 closes the text. Attribute a spans 32-37 and b spans 38-42, with
		// ends exclusive.
		Assert.True(parseData.IsWellFormed);
		Assert.Empty(parseData.Errors);
		var unit = Assert.IsType<CompilationUnit>(parseData.Ast);
		// There is no whitespace between the prolog items, so the top level holds exactly these
		// three nodes.
		Assert.Equal(new[] { typeof(Declaration), typeof(Comment), typeof(Element) }, unit.Nodes.Select(n => n.GetType()));
		var root = (Element)unit.Nodes[2];
		Assert.Equal("r", root.Name);
		Assert.Equal((29, 78), (root.StartOffset.Value, root.EndOffset.Value));
		Assert.Equal(new[] { "a=1@32-37", "b=@38-42" }, root.Attributes.Select(a => a.Name + "=" + a.TextValue + "@" + a.StartOffset + "-" + a.EndOffset));
		// The text 't' at offset 43 becomes no node, yet the content range still starts at 43,
		// right after the start tag's '>'.
		Assert.Equal(new[] { typeof(Element), typeof(Comment), typeof(CDataSection), typeof(ProcessingInstruction) }, root.Content.Nodes.Select(n => n.GetType()));
		Assert.Equal((43, 74), (root.Content.StartOffset.Value, root.Content.EndOffset.Value));
		Assert.Equal("x", ((Element)root.Content.Nodes[0]).Name);
		// A self-closing element has null Content rather than an empty one.
		Assert.Null(((Element)root.Content.Nodes[0]).Content);
		Assert.Equal((74, 78), (root.EndTag.StartOffset.Value, root.EndTag.EndOffset.Value));
		Assert.Same(root.Content, root.Content.Nodes[0].Parent);
		// Offset 40 falls inside attribute b (38-42), so the deepest node found there is the
		// attribute, whose parent is the root element.
		Assert.Same(root, root.FindDescendantNode(40).Parent);
	}

	/// <summary>
	/// In each case the error for an inner unclosed element is listed before the error for its
	/// outer one, and each range covers the tag name's first character. An error at the end of the
	/// text has an empty range, as in " " giving 0,1-0,1.
	/// </summary>
	[Theory]
	[InlineData("<r><a>", "0,4-0,5 Expecting '>' delimiter.|0,1-0,2 Expecting '>' delimiter.")]
	[InlineData("</b><r/>", "0,3-0,4 Not expecting end tag.")]
	[InlineData("<r><a></r>", "0,8-0,9 Expecting end tag.|0,4-0,5 Expecting '>' delimiter.")]
	[InlineData("<r></b></r>", "0,6-0,7 Expecting end tag.")]
	[InlineData(" ", "0,1-0,1 A root element is required.")]
	[InlineData("<r/>\n<s/>", "1,1-1,2 Only 1 root element is allowed.")]
	[InlineData("<r a=\"1\"", "0,8-0,8 Expecting closing '>' delimiter.")]
	[InlineData("<r><a <b/></r>", "0,6-0,7 Expecting closing '>' delimiter.")]
	[InlineData("< r/>", "0,1-0,2 Expecting start tag name.|0,5-0,5 A root element is required.")]
	[InlineData("<r a=\"1\" /x></r>", "0,9-0,10 Expecting start tag name or closing '>' delimiter.")]
	[InlineData("<r/><!--", "0,8-0,8 Expecting comment delimiter \"-->\".")]
	// The message of a missing end-tag '>' is a hidden string, empty with the stand-in; with the
	// hidden end delimiter empty too, the end tag's name loses its last character and the element stays open
	[InlineData("<r></r", "0,5-0,6 |0,1-0,2 Expecting '>' delimiter.")]
	public void MalformedDocumentsReportErrors(string text, string errors)
	{
		var parseData = Parse(text);
		Assert.Equal(errors, DescribeErrors(parseData));
		// Every case also has to clear IsWellFormed, not just report errors.
		Assert.False(parseData.IsWellFormed);
	}

	[Fact]
	public void RegisteredValidatorReportsSchemaErrors()
	{
		var document = CreateValidatedDocument(XmlValidationMode.Schema);
		document.SetText("<r xmlns=\"urn:t\" n=\"x\">\n  <b/>\n</r>");

		var parseData = (IXmlParseData)document.ParseData;
		// Validation errors leave the document well-formed, yet they are merged into the same
		// Errors list.
		Assert.True(parseData.IsWellFormed);
		Assert.Equal(2, parseData.Errors.Count);
		// Both ranges cover one character of the name involved: 'n' at 0,17 and 'b' at 1,3 (after
		// two spaces of indent).
		Assert.Equal(new TextPositionRange(0, 17, 0, 18), parseData.Errors[0].PositionRange);
		Assert.Contains("'n' attribute is invalid", parseData.Errors[0].Description);
		Assert.Equal(new TextPositionRange(1, 3, 1, 4), parseData.Errors[1].PositionRange);
		Assert.Contains("invalid child element 'b'", parseData.Errors[1].Description);

		// After the next change the document is parsed again
		document.SetText("<r xmlns=\"urn:t\" n=\"1\"><a/></r>");
		Assert.Empty(((IXmlParseData)document.ParseData).Errors);

		// Documents that are not well-formed are not validated
		document.SetText("<r xmlns=\"urn:t\"><b>");
		// 'b' would fail validation here, but the text is not well-formed, so no child-element
		// error appears.
		Assert.DoesNotContain(((IXmlParseData)document.ParseData).Errors, e => e.Description.Contains("invalid child"));
	}

	[Fact]
	public void ValidatorValidatesDirectlyAndAgainstDtds()
	{
		var document = CreateValidatedDocument(XmlValidationMode.Dtd);
		document.SetText("<!DOCTYPE r [<!ELEMENT r (a)><!ELEMENT a EMPTY>]>\n<r><b/></r>");
		var errors = ((IXmlParseData)document.ParseData).Errors;
		// The DTD content model (a) admits exactly one 'a', so 'b' at 1,4 on the second line is
		// rejected.
		Assert.Equal(new TextPositionRange(1, 4, 1, 5), errors[0].PositionRange);
		Assert.Contains("invalid child element 'b'", errors[0].Description);

		// A document without a DTD gives an error of its own in Dtd mode, and none in Schema mode
		var snapshot = LexingTests.CreateDocument("<r/>").CurrentSnapshot;
		// A hand-built request over another document's snapshot lets Validate be called directly,
		// outside any parse.
		var request = new ParseRequest("r", snapshot.GetMergedBufferReader(), document.Language, snapshot);
		var dtdErrors = new XmlValidator { Mode = XmlValidationMode.Dtd }.Validate(request, null).ToList();
		Assert.Contains("No DTD found", Assert.Single(dtdErrors).Description);
		// A validator left in its default mode reports nothing for a document without a DTD.
		Assert.Empty(new XmlValidator().Validate(request, null));
		Assert.Throws<ArgumentNullException>(() => new XmlValidator().Validate(null, null));
	}

	[Fact]
	public void ValidatorReadsAnExternalDtdFromDtdPath()
	{
		// The DTD lives in a new temporary folder and is named only by the relative SYSTEM id
		// "shelf.dtd", so it can be found only through DtdPath.
		var folder = System.IO.Directory.CreateTempSubdirectory().FullName;
		System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "shelf.dtd"), "<!ELEMENT shelf (vol*)><!ELEMENT vol (#PCDATA)>");
		var language = new XmlSyntaxLanguage();
		language.RegisterXmlValidator(new XmlValidator { Mode = XmlValidationMode.Dtd, DtdPath = folder });
		var directory = System.IO.Directory.GetCurrentDirectory();

		var document = new CodeDocument("<!DOCTYPE shelf SYSTEM \"shelf.dtd\">\n<shelf><vol>a</vol><box/></shelf>") { Language = language };
		// Both messages are about 'box', in this order: first the content-model error on 'shelf',
		// then the missing declaration.
		Assert.Equal(new[] { "The element 'shelf' has invalid child element 'box'. List of possible elements expected: 'vol'.", "The 'box' element is not declared." },
			((IXmlParseData)document.ParseData).Errors.Select(e => e.Description));
		// Reading the external DTD leaves the process's current directory as it was.
		Assert.Equal(directory, System.IO.Directory.GetCurrentDirectory());
		System.IO.Directory.Delete(folder, true);
	}
}
