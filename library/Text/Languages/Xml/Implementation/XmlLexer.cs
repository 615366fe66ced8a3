/*
 * Turns XML text into classified tokens with a hand-written state machine. GetTokens builds a new
 * Scanner over the reader's remaining text, and Scanner.Scan repeatedly dispatches on the current
 * lexical state to a per-state method. Most of those calls emit one token through Add, which
 * advances index, line and character, records the state the token was read in and then moves to
 * the next state; ScanEndTag on '<' only changes state. Each token's classification comes from
 * GetClassificationType, which draws on the provider given to the constructor. Scanning ends with
 * a zero-length token of id -1 that carries the state reached.
 */
using System;
using System.Collections.Generic;
using QuaneniaSoftware.Text.Lexing;
using QuaneniaSoftware.Text.Lexing.Implementation;

namespace QuaneniaSoftware.Text.Languages.Xml.Implementation
{
	/// <summary>
	/// Represents a lexer that tokenizes XML over the lexical states of <see cref="XmlLexicalStateId"/>.
	/// </summary>
	/// <remarks>
	/// A token belongs to the lexical state it is read in: the delimiter that opens markup is read in
	/// the state around it, and the one that closes markup in the state of the markup.
	/// </remarks>
	public class XmlLexer : ILexer
	{
		/// <summary>
		/// The constructor rejects null, so GetClassificationType reads this provider without a
		/// check.
		/// </summary>
		private readonly IXmlClassificationTypeProvider classificationTypeProvider;

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlLexer"/> class.
		/// </summary>
		/// <param name="classificationTypeProvider">The <see cref="IXmlClassificationTypeProvider"/> whose types the tokens are drawn with.</param>
		public XmlLexer(IXmlClassificationTypeProvider classificationTypeProvider)
		{
			if (classificationTypeProvider == null)
				throw new ArgumentNullException("classificationTypeProvider");
			this.classificationTypeProvider = classificationTypeProvider;
		}

		/// <summary>
		/// Returns the tokens of the text from the reader's offset to its end.
		/// </summary>
		/// <param name="reader">The <see cref="ITextBufferReader"/> to read from.</param>
		/// <returns>The tokens, followed by a zero-length token with id -1 in the lexical state reached at the end.</returns>
		public IList<IToken> GetTokens(ITextBufferReader reader)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");
			// A new Scanner starts in the Default state on every call, whatever the reader's
			// offset, so no lexical state carries over from one call to the next.
			return new Scanner(this, reader).Scan();
		}

		private static bool IsNameStart(char c)
		{
			// Only a letter, '_' or ':' can open a name; digits, '.' and '-' are allowed only
			// after it. So "<1" is a lone start-tag delimiter rather than a tag, and "</2" is a
			// lone end-tag delimiter.
			return Char.IsLetter(c) || (c == '_') || (c == ':');
		}

		private static bool IsNameChar(char c)
		{
			return Char.IsLetterOrDigit(c) || (c == '_') || (c == ':') || (c == '.') || (c == '-');
		}

		/// <summary>
		/// Ids with no case here, such as Text, WhiteSpace, StartTagText and EmptyElementEnd, get a
		/// null classification.
		/// </summary>
		private IClassificationType GetClassificationType(int tokenId)
		{
			switch (tokenId)
			{
				case XmlTokenId.Entity:
					return classificationTypeProvider.XmlEntity;
				case XmlTokenId.LoneEndTagStart:
				case XmlTokenId.LoneStartTagStart:
				case XmlTokenId.StartTagStart:
				case XmlTokenId.StartTagEnd:
				case XmlTokenId.AttributeValueStart:
				case XmlTokenId.AttributeValueEnd:
				case XmlTokenId.EndTagStart:
				case XmlTokenId.EndTagEnd:
					return classificationTypeProvider.XmlDelimiter;
				case XmlTokenId.StartTagName:
				case XmlTokenId.EndTagName:
					return classificationTypeProvider.XmlName;
				case XmlTokenId.AttributeName:
					return classificationTypeProvider.XmlAttribute;
				case XmlTokenId.AttributeValueText:
					return classificationTypeProvider.XmlAttributeValue;
				case XmlTokenId.CommentStart:
				case XmlTokenId.CommentText:
				case XmlTokenId.CommentEnd:
					return classificationTypeProvider.XmlComment;
				case XmlTokenId.ProcessingInstructionStart:
				case XmlTokenId.ProcessingInstructionText:
				case XmlTokenId.ProcessingInstructionEnd:
					return classificationTypeProvider.XmlProcessingInstruction;
				case XmlTokenId.DeclarationStart:
				case XmlTokenId.DeclarationText:
				case XmlTokenId.DeclarationEnd:
				case XmlTokenId.DocumentTypeStart:
				case XmlTokenId.DocumentTypeText:
				case XmlTokenId.DocumentTypeEnd:
				case XmlTokenId.InternalSubsetStart:
				case XmlTokenId.InternalSubsetText:
				case XmlTokenId.InternalSubsetEnd:
					return classificationTypeProvider.XmlDeclaration;
				case XmlTokenId.CDataStart:
				case XmlTokenId.CDataText:
				case XmlTokenId.CDataEnd:
					return classificationTypeProvider.XmlCDataSection;
				default:
					return null;
			}
		}

		/// <summary>
		/// Scans one text into tokens.
		/// </summary>
		private sealed class Scanner
		{
			private readonly XmlLexer lexer;
			private readonly string text;
			/// <summary>
			/// baseOffset is added to every scanner index, so token offsets are document offsets
			/// and not offsets into the substring.
			/// </summary>
			private readonly int baseOffset;
			private readonly List<IToken> tokens = new List<IToken>();
			private int index;
			private int line;
			private int character;
			private int state = XmlLexicalStateId.Default;
			/// <summary>
			/// This is true only between a start-tag '&lt;' and the first token read in the tag, so
			/// only the first name run there becomes StartTagName.
			/// </summary>
			private bool expectingStartTagName;

			public Scanner(XmlLexer lexer, ITextBufferReader reader)
			{
				this.lexer = lexer;
				this.baseOffset = reader.Offset;
				// The text from the reader's offset to its end is taken once; line and character
				// then start from the reader's own position.
				this.text = reader.GetSubstring(reader.Offset, reader.Length - reader.Offset);
				TextPosition position = reader.Position;
				this.line = position.Line;
				this.character = position.Character;
			}

			public IList<IToken> Scan()
			{
				// The loop ends because every pass either consumes at least one character or
				// changes state. The zero-length EmptyElementEnd and the bare state change on "<"
				// in an end tag both hand the '<' over to Default, which then consumes it.
				while (index < text.Length)
				{
					switch (state)
					{
						case XmlLexicalStateId.Default:
							ScanDefault();
							break;
						case XmlLexicalStateId.StartTag:
							ScanStartTag();
							break;
						case XmlLexicalStateId.StartTagAttributeDoubleQuoteValue:
							ScanAttributeValue('"');
							break;
						case XmlLexicalStateId.StartTagAttributeSingleQuoteValue:
							ScanAttributeValue('\'');
							break;
						case XmlLexicalStateId.EndTag:
							ScanEndTag();
							break;
						case XmlLexicalStateId.Comment:
							ScanUntil("-->", XmlTokenId.CommentText, XmlTokenId.CommentEnd, XmlLexicalStateId.Default);
							break;
						case XmlLexicalStateId.ProcessingInstruction:
							ScanUntil("?>", XmlTokenId.ProcessingInstructionText, XmlTokenId.ProcessingInstructionEnd, XmlLexicalStateId.Default);
							break;
						case XmlLexicalStateId.Declaration:
							ScanUntil("?>", XmlTokenId.DeclarationText, XmlTokenId.DeclarationEnd, XmlLexicalStateId.Default);
							break;
						case XmlLexicalStateId.CDataSection:
							ScanUntil("]]>", XmlTokenId.CDataText, XmlTokenId.CDataEnd, XmlLexicalStateId.Default);
							break;
						case XmlLexicalStateId.DocTypeDeclaration:
							ScanDocType();
							break;
						case XmlLexicalStateId.DocTypeDeclarationInternalSubset:
							ScanInternalSubset();
							break;
					}
				}
				// The last token's state shows what was left open. For example, an unclosed
				// comment ends the scan in the Comment state.
				tokens.Add(new Token(-1, state, baseOffset + index, baseOffset + index, new TextPosition(line, character), new TextPosition(line, character), null));
				return tokens;
			}

			private char Peek(int ahead)
			{
				// Lookahead past the end yields '\0', which fails every name, white-space and
				// delimiter test, so callers never index out of range.
				return (index + ahead < text.Length) ? text[index + ahead] : '\0';
			}

			private bool At(string delimiter)
			{
				// Near the end of the text, the compared part is shorter than the delimiter, so
				// the comparison is unequal and At returns false.
				return String.CompareOrdinal(text, index, delimiter, 0, delimiter.Length) == 0;
			}

			private void Add(int id, int length, int nextState)
			{
				int start = index;
				TextPosition startPosition = new TextPosition(line, character);
				for (int end = index + length; index < end; index++)
				{
					char c = text[index];
					// "\r\n" counts as a single line break, taken at the '\n'. A lone '\r' or '\n'
					// also counts as one break and resets character to 0.
					if ((c == '\n') || ((c == '\r') && (Peek(1) != '\n')))
					{
						line++;
						character = 0;
					}
					else
						character++;
				}
				// The token records the state it was read in, before state moves to nextState.
				tokens.Add(new Token(id, state, baseOffset + start, baseOffset + index, startPosition, new TextPosition(line, character), lexer.GetClassificationType(id)));
				state = nextState;
			}

			/// <summary>
			/// Scanning starts at from, but the length returned is measured from index, so it
			/// includes any characters the caller skipped. For "&amp;amp;" with index at '&amp;',
			/// the run from index+1 ends at the ';', which gives 4.
			/// </summary>
			private int RunLength(int from, Func<char, bool> test)
			{
				int end = from;
				while ((end < text.Length) && test(text[end]))
					end++;
				return end - index;
			}

			private void ScanDefault()
			{
				char c = text[index];
				if (c == '<')
				{
					if (At("<!--"))
						Add(XmlTokenId.CommentStart, 4, XmlLexicalStateId.Comment);
					else if (At("<![CDATA["))
						Add(XmlTokenId.CDataStart, 9, XmlLexicalStateId.CDataSection);
					else if (At("<!DOCTYPE"))
						Add(XmlTokenId.DocumentTypeStart, 9, XmlLexicalStateId.DocTypeDeclaration);
					else if (At("<?xml") && ((index + 5 == text.Length) || Char.IsWhiteSpace(Peek(5)) || (Peek(5) == '?')))
						Add(XmlTokenId.DeclarationStart, 5, XmlLexicalStateId.Declaration);
					else if (At("<?"))
						Add(XmlTokenId.ProcessingInstructionStart, 2, XmlLexicalStateId.ProcessingInstruction);
					else if (Peek(1) == '/')
					{
						// "</" without a name start after it, as in "</>", becomes LoneEndTagStart
						// and stays in Default.
						if (IsNameStart(Peek(2)))
							Add(XmlTokenId.EndTagStart, 2, XmlLexicalStateId.EndTag);
						else
							Add(XmlTokenId.LoneEndTagStart, 2, XmlLexicalStateId.Default);
					}
					else if (IsNameStart(Peek(1)))
					{
						expectingStartTagName = true;
						Add(XmlTokenId.StartTagStart, 1, XmlLexicalStateId.StartTag);
					}
					else
						Add(XmlTokenId.LoneStartTagStart, 1, XmlLexicalStateId.Default);
				}
				else if (c == '&')
				{
					int length = RunLength(index + 1, ch => IsNameChar(ch) || (ch == '#'));
					// The length counts the '&', so "> 1" needs at least one name character before
					// the ';'. So "&a;" is a 3-character entity, while "&;" and an unterminated
					// "&amp" yield a single-character Text for the '&' only.
					if ((length > 1) && (Peek(length) == ';'))
						Add(XmlTokenId.Entity, length + 1, XmlLexicalStateId.Default);
					else
						Add(XmlTokenId.Text, 1, XmlLexicalStateId.Default);
				}
				else if (Char.IsWhiteSpace(c))
					Add(XmlTokenId.WhiteSpace, RunLength(index, Char.IsWhiteSpace), XmlLexicalStateId.Default);
				else
					Add(XmlTokenId.Text, RunLength(index, ch => (ch != '<') && (ch != '&') && !Char.IsWhiteSpace(ch)), XmlLexicalStateId.Default);
			}

			private void ScanStartTag()
			{
				char c = text[index];
				if (c == '<')
				{
					// An unclosed start tag ends where the next markup begins, with a zero-length token.
					Add(XmlTokenId.EmptyElementEnd, 0, XmlLexicalStateId.Default);
					return;
				}
				if (c == '>')
				{
					// ">" and "/>" both give StartTagEnd and differ only in length, 1 or 2.
					Add(XmlTokenId.StartTagEnd, 1, XmlLexicalStateId.Default);
					return;
				}
				if ((c == '/') && (Peek(1) == '>'))
				{
					Add(XmlTokenId.StartTagEnd, 2, XmlLexicalStateId.Default);
					return;
				}
				if (IsNameChar(c))
				{
					int id = expectingStartTagName ? XmlTokenId.StartTagName : XmlTokenId.AttributeName;
					expectingStartTagName = false;
					Add(id, RunLength(index, IsNameChar), XmlLexicalStateId.StartTag);
					return;
				}
				// Any token other than a name, such as the white space in "< a", clears the flag,
				// so a later name is taken as an attribute name.
				expectingStartTagName = false;
				int length = RunLength(index, Char.IsWhiteSpace);
				if (Peek(length) == '=')
				{
					// The "=" takes the white space around it and the opening quote.
					length = RunLength(index + length + 1, Char.IsWhiteSpace);
					// Both lengths are measured from index, so the token covers the white space,
					// the '=' and the opening quote. For " = \"x\"", the first run is 1 and '='
					// follows; the second run ends at the quote, which gives 3, and the token is 4
					// characters. When no quote follows, the token stops before the value and the
					// state stays StartTag.
					char quote = Peek(length);
					if (quote == '"')
						Add(XmlTokenId.AttributeValueStart, length + 1, XmlLexicalStateId.StartTagAttributeDoubleQuoteValue);
					else if (quote == '\'')
						Add(XmlTokenId.AttributeValueStart, length + 1, XmlLexicalStateId.StartTagAttributeSingleQuoteValue);
					else
						Add(XmlTokenId.AttributeValueStart, length, XmlLexicalStateId.StartTag);
					return;
				}
				if (length > 0)
				{
					Add(XmlTokenId.StartTagText, length, XmlLexicalStateId.StartTag);
					return;
				}
				// Stray characters, such as a "/" that no ">" follows.
				length = RunLength(index, ch => !Char.IsWhiteSpace(ch) && !IsNameChar(ch) && (ch != '=') && (ch != '>') && (ch != '<'));
				// Trailing '/' characters are given back when '>' follows them, so in "!/>" the
				// stray token is just "!" and "/>" is left for StartTagEnd.
				while ((length > 1) && (text[index + length - 1] == '/') && (Peek(length) == '>'))
					length--;
				Add(XmlTokenId.StartTagText, Math.Max(1, length), XmlLexicalStateId.StartTag);
			}

			private void ScanAttributeValue(char quote)
			{
				if (text[index] == quote)
				{
					// Only the matching quote closes the value, so the other quote kind inside it
					// is read as value text.
					Add(XmlTokenId.AttributeValueEnd, 1, XmlLexicalStateId.StartTag);
					return;
				}
				// An unclosed value runs on to the next such quote, across lines.
				Add(XmlTokenId.AttributeValueText, RunLength(index, ch => ch != quote), state);
			}

			private void ScanEndTag()
			{
				char c = text[index];
				if (c == '>')
					Add(XmlTokenId.EndTagEnd, 1, XmlLexicalStateId.Default);
				else if (c == '<')
					state = XmlLexicalStateId.Default;
				else
					Add(XmlTokenId.EndTagName, RunLength(index, ch => (ch != '>') && (ch != '<')), XmlLexicalStateId.EndTag);
			}

			private void ScanUntil(string endDelimiter, int textId, int endId, int nextState)
			{
				if (At(endDelimiter))
				{
					Add(endId, endDelimiter.Length, nextState);
					return;
				}
				int end = text.IndexOf(endDelimiter, index, StringComparison.Ordinal);
				// Text runs up to the end delimiter, or to the end of the text when it is missing;
				// the delimiter itself is emitted on the next pass by the At check.
				Add(textId, ((end < 0) ? text.Length : end) - index, state);
			}

			private void ScanDocType()
			{
				char c = text[index];
				if (c == '>')
					Add(XmlTokenId.DocumentTypeEnd, 1, XmlLexicalStateId.Default);
				else if (c == '[')
					Add(XmlTokenId.InternalSubsetStart, 1, XmlLexicalStateId.DocTypeDeclarationInternalSubset);
				else
					Add(XmlTokenId.DocumentTypeText, QuotedRunLength("[>"), state);
			}

			private void ScanInternalSubset()
			{
				if (text[index] == ']')
					Add(XmlTokenId.InternalSubsetEnd, 1, XmlLexicalStateId.DocTypeDeclaration);
				else
					Add(XmlTokenId.InternalSubsetText, QuotedRunLength("]"), state);
			}

			/// <summary>
			/// Returns the length of the text up to one of the stop characters, passing over quoted strings.
			/// </summary>
			private int QuotedRunLength(string stops)
			{
				int end = index;
				char quote = '\0';
				while (end < text.Length)
				{
					char c = text[end];
					if (quote != '\0')
					{
						// Inside a quote, only the same quote character ends it; an unclosed quote
						// runs the length to the end of the text.
						if (c == quote)
							quote = '\0';
					}
					else if ((c == '"') || (c == '\''))
						quote = c;
					else if (stops.IndexOf(c) >= 0)
						break;
					end++;
				}
				return end - index;
			}
		}
	}
}
