/*
 * Tests the XML lexer token by token, the service registration helpers on the language, and the
 * registration of classification types with default colours. CreateDocument is the shared fixture,
 * which OutliningTests also uses. DescribeTokens walks a reader from offset 0 and writes each
 * token's id, lexical state, classification and text. Token and state ids are compared as raw
 * numbers, so any renumbering changes the expected strings.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Text.Languages.Xml;
using QuaneniaSoftware.Text.Languages.Xml.Implementation;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting.Implementation;
using Xunit;

public class LexingTests
{
	/// <summary>
	/// Registers no schema resolver, so parsing, outlining and lexing run on the text alone.
	/// </summary>
	internal static CodeDocument CreateDocument(string text)
	{
		return new CodeDocument(text) { Language = new XmlSyntaxLanguage() };
	}

	/// <summary>Lists the tokens as "id/state/classification:text".</summary>
	private static string DescribeTokens(string text)
	{
		var reader = CreateDocument(text).CurrentSnapshot.GetReader(0);
		var result = new StringBuilder();
		do {
			var token = reader.Token;
			// Substring(4) removes the four-character "Xml." prefix from keys such as
			// "Xml.Comment". A token with no classification is written as '-'.
			var type = (token.ClassificationType != null) ? token.ClassificationType.Key.Substring(4) : "-";
			result.Append(token.Id + "/" + token.LexicalStateId + "/" + type + ":" + reader.TokenText + "|");
		} while (reader.GoToNextToken());
		return result.ToString();
	}

	[Fact]
	public void LanguageLexesEveryKindOfMarkup()
	{
		// Covers an XML declaration, a DOCTYPE with an internal subset whose entity value holds
		// ']', a comment, a processing instruction, both quote styles, an entity, a CDATA section
		// holding '<y>', and self-closing and end tags.
		var text = "<?xml version=\"1.0\"?><!DOCTYPE r [<!ENTITY e \"]\">]><!--c--><?pi d?><r a=\"1\" b='2'>x &amp;<![CDATA[<y>]]><e/></r>";
		Assert.Equal(
			"12024/1/Declaration:<?xml|12025/10/Declaration: version=\"1.0\"|12026/10/Declaration:?>|" +
			"12028/1/Declaration:<!DOCTYPE|12027/8/Declaration: r |12033/8/Declaration:[|12034/9/Declaration:<!ENTITY e \"]\">|12035/9/Declaration:]|12029/8/Declaration:>|" +
			"12019/1/Comment:<!--|12018/6/Comment:c|12020/6/Comment:-->|" +
			"12022/1/ProcessingInstruction:<?|12021/7/ProcessingInstruction:pi d|12023/7/ProcessingInstruction:?>|" +
			"12007/1/Delimiter:<|12009/2/Name:r|12006/2/-: |12010/2/Attribute:a|12013/2/Delimiter:=\"|12012/3/AttributeValue:1|12014/3/Delimiter:\"|" +
			"12006/2/-: |12010/2/Attribute:b|12013/2/Delimiter:='|12012/4/AttributeValue:2|12014/4/Delimiter:'|12008/2/Delimiter:>|" +
			"12002/1/-:x|12003/1/-: |12001/1/Entity:&amp;|12030/1/CDataSection:<![CDATA[|12031/11/CDataSection:<y>|12032/11/CDataSection:]]>|" +
			"12007/1/Delimiter:<|12009/2/Name:e|12008/2/Delimiter:/>|12016/1/Delimiter:</|12015/5/Name:r|12017/5/Delimiter:>|-1/1/-:|",
			DescribeTokens(text));
	}

	[Fact]
	public void UnclosedMarkupLexesAsTheContextCodeExpects()
	{
		// An unclosed value runs on to the next quote, across lines; a start tag ends at the next '<'
		Assert.Equal("12007/1/Delimiter:<|12009/2/Name:a|12006/2/-: |12010/2/Attribute:b|12013/2/Delimiter: = \"|12012/3/AttributeValue:x>\n<c d=|12014/3/Delimiter:\"|-1/2/-:|",
			DescribeTokens("<a b = \"x>\n<c d=\""));
		// A lone '<' or '</' that no name follows; white space and '/' in a start tag are its other text
		Assert.Equal("12005/1/Delimiter:<|12003/1/-:\n|12004/1/Delimiter:</|12003/1/-: |12007/1/Delimiter:<|12009/2/Name:a|12006/2/-: |12006/2/-:/|12006/2/-: |12011/2/-:|12007/1/Delimiter:<|12009/2/Name:b|-1/2/-:|",
			DescribeTokens("<\n</ <a / <b"));
	}

	[Fact]
	public void ExtensionMethodsRegisterServicesOnTheLanguage()
	{
		// A new language already registers an end-tag auto-completer of its own type.
		var language = new XmlSyntaxLanguage();
		// The language registers its own end-tag auto-completer, and no resolver or validator
		Assert.IsType<XmlEndTagAutoCompleter>(language.GetXmlEndTagAutoCompleter());
		Assert.Null(language.GetXmlSchemaResolver());
		Assert.Null(language.GetXmlValidator());

		var resolver = new XmlSchemaResolver();
		var validator = new XmlValidator();
		var autoCompleter = new XmlEndTagAutoCompleter();
		language.RegisterXmlSchemaResolver(resolver);
		language.RegisterXmlValidator(validator);
		language.RegisterXmlEndTagAutoCompleter(autoCompleter);
		Assert.Same(resolver, language.GetXmlSchemaResolver());
		Assert.Same(validator, language.GetXmlValidator());
		Assert.Same(autoCompleter, language.GetXmlEndTagAutoCompleter());

		// Unregistering one service leaves the others in place, as the validator check right after
		// shows.
		language.UnregisterXmlSchemaResolver();
		Assert.Null(language.GetXmlSchemaResolver());
		Assert.Same(validator, language.GetXmlValidator());
		language.UnregisterXmlValidator();
		language.UnregisterXmlEndTagAutoCompleter();
		Assert.Null(language.GetXmlValidator());
		Assert.Null(language.GetXmlEndTagAutoCompleter());

		// Each extension method checks its language argument and throws for null instead of
		// returning null.
		ISyntaxLanguage none = null;
		Assert.Throws<ArgumentNullException>(() => none.GetXmlSchemaResolver());
		Assert.Throws<ArgumentNullException>(() => none.RegisterXmlValidator(validator));
		Assert.Throws<ArgumentNullException>(() => none.UnregisterXmlEndTagAutoCompleter());
	}

	[Fact]
	public void ClassificationTypesRegisterWithDefaultColoursUnlessPresent()
	{
		var registry = new HighlightingStyleRegistry();
		// Pre-registers Xml.Comment with a style of its own, to show that RegisterAll keeps
		// existing entries.
		var kept = new ClassificationType("Xml.Comment", "Mine");
		registry.Register(kept, new HighlightingStyle(Color.Orange));

		var types = new XmlClassificationTypeProvider(registry).RegisterAll().ToList();

		// RegisterAll returns the nine types in this order, which the index checks below depend
		// on.
		Assert.Equal(new[] { "Xml.Entity", "Xml.Delimiter", "Xml.Name", "Xml.Attribute", "Xml.AttributeValue", "Xml.Comment", "Xml.ProcessingInstruction", "Xml.Declaration", "Xml.CDataSection" }, types.Select(t => t.Key));
		Assert.Equal(9, registry.ClassificationTypes.Count());
		// Index 5 is Xml.Comment. The pre-registered instance and its orange style are kept rather
		// than replaced.
		Assert.Same(kept, types[5]);
		Assert.Equal(Color.Orange, registry[kept].Foreground);
		// Index 2 is Xml.Name and index 8 is Xml.CDataSection, both given default foregrounds.
		Assert.Equal(Color.FromArgb(255, 128, 0, 0), registry[types[2]].Foreground);
		Assert.Equal(Color.FromArgb(255, 128, 128, 128), registry[types[8]].Foreground);
		// A second provider on the same registry reuses the registered types
		Assert.Same(types[0], new XmlClassificationTypeProvider(registry).XmlEntity);
	}
}
