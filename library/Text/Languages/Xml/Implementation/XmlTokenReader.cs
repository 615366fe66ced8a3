using QuaneniaSoftware.Text.Lexing;
using QuaneniaSoftware.Text.Parsing.LLParser.Implementation;

namespace QuaneniaSoftware.Text.Languages.Xml.Implementation
{
	/// <summary>
	/// Represents the token input of the XML parser, read with an <see cref="XmlLexer"/>.
	/// </summary>
	public class XmlTokenReader : TokenReader
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="XmlTokenReader"/> class.
		/// </summary>
		/// <param name="reader">The <see cref="ITextBufferReader"/> to read text from.</param>
		/// <param name="lexer">The <see cref="ILexer"/> that tokenizes the text.</param>
		public XmlTokenReader(ITextBufferReader reader, ILexer lexer)
			: base(reader, lexer)
		{
		}
	}
}
