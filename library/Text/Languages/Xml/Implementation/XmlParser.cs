namespace QuaneniaSoftware.Text.Languages.Xml.Implementation
{
	using System.Linq;
	using QuaneniaSoftware.Internal;
	using QuaneniaSoftware.Text.Lexing;
	using QuaneniaSoftware.Text.Parsing;
	using QuaneniaSoftware.Text.Parsing.LLParser;
	using QuaneniaSoftware.Text.Parsing.LLParser.Implementation;

	/// <summary>
	/// Represents an XML parser.
	/// </summary>
	public class XmlParser : XmlParserBase {

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlParser"/> class.
		/// </summary>
		public XmlParser(Grammar grammar)
			: base(grammar) {
			Bootstrap.Initialize();
		}

		/// <summary>
		/// Creates an <see cref="ITokenReader"/> to use as the input to the parser.
		/// </summary>
		/// <param name="reader">The <see cref="ITextBufferReader"/> to read text from.</param>
		/// <returns>The created <see cref="ITokenReader"/> instance.</returns>
		public override ITokenReader CreateTokenReader(ITextBufferReader reader) {
			// Each token reader gets a fresh lexer, so readers share no lexer state.
			var lexer = new XmlLexer(new XmlClassificationTypeProvider());

			return new XmlTokenReader(reader, lexer);
		}

	}
}
