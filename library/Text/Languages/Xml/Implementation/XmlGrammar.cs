/*
 * Builds an LL grammar for XML whose terminals are the lexer's XML token kinds and whose
 * non-terminals build the XML AST from what they match. The compilation unit's initialize action
 * stores an XmlParserContext in state.CustomData, and every guard and action shares its
 * ElementStack of open elements. A name is pushed when a start-tag name matches. It is popped when
 * a matching end tag is processed, when a different end tag forces it closed, or when the document
 * ends. Guards read that stack and the look-ahead tokens to choose between closing the innermost
 * element and treating an end tag as unexpected. Complete actions then assemble nodes from the
 * matches by position and by the "children" label, while error callbacks report errors and skip to
 * tokens where parsing can resume.
 */
namespace QuaneniaSoftware.Text.Languages.Xml.Implementation {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using QuaneniaSoftware.Internal;
	using QuaneniaSoftware.Products.Text.Addons.Xml;
	using QuaneniaSoftware.Text.Lexing;
	using QuaneniaSoftware.Text.Languages.Xml;
	using QuaneniaSoftware.Text.Languages.Xml.Ast.Implementation;
	using QuaneniaSoftware.Text.Parsing;
	using QuaneniaSoftware.Text.Parsing.Implementation;
	using QuaneniaSoftware.Text.Parsing.LLParser;
	using QuaneniaSoftware.Text.Parsing.LLParser.Implementation;
	using LLParserSR = QuaneniaSoftware.Products.Text.LLParser.SR;
	using LLParserSRName = QuaneniaSoftware.Products.Text.LLParser.SRName;
	using StringResources = QuaneniaSoftware.Products.Text.Addons.Xml.SR;

	/// <summary>
	/// Represents the grammar for XML.
	/// </summary>
	public class XmlGrammar : QuaneniaSoftware.Text.Parsing.LLParser.Implementation.Grammar {
	
		/// <summary>
		/// The parser resource that formats an error message for an expected item.
		/// </summary>
		private const LLParserSRName ExpectedItemErrorName = (LLParserSRName)33;

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlGrammar"/> class.
		/// </summary>
		public XmlGrammar()
			: base("Xml") {

			// Terminals
			Terminal entity = CreateTerminal(XmlTokenId.Entity, "Entity", null);
			// Terminals given a null alias, such as this one, are named by their key in error
			// messages.
			Terminal text = CreateTerminal(XmlTokenId.Text, "Text", null);
			Terminal whiteSpace = CreateTerminal(XmlTokenId.WhiteSpace, "WhiteSpace", null);
			// The lone delimiters have their own token IDs but share the keys and aliases of the
			// normal delimiters, so their error messages read the same.
			Terminal loneEndTagStart = CreateTerminal(XmlTokenId.LoneEndTagStart, "EndTagStartDelimiter", SRName.TerminalEndTagStartDelimiterErrorAlias);
			Terminal loneStartTagStart = CreateTerminal(XmlTokenId.LoneStartTagStart, "StartTagStartDelimiter", SRName.TerminalStartTagStartDelimiterErrorAlias);
			Terminal startTagText = CreateTerminal(XmlTokenId.StartTagText, "StartTagText", SRName.TerminalStartTagTextErrorAlias);
			Terminal startTagStart = CreateTerminal(XmlTokenId.StartTagStart, "StartTagStartDelimiter", SRName.TerminalStartTagStartDelimiterErrorAlias);
			Terminal startTagEnd = CreateTerminal(XmlTokenId.StartTagEnd, "StartTagEndDelimiter", SRName.TerminalStartTagEndDelimiterErrorAlias);
			Terminal emptyElementEnd = CreateTerminal(XmlTokenId.EmptyElementEnd, "EmptyElementEnd", null);
			Terminal startTagName = CreateTerminal(XmlTokenId.StartTagName, "StartTagName", SRName.TerminalStartTagNameErrorAlias);
			Terminal attributeName = CreateTerminal(XmlTokenId.AttributeName, "StartTagAttributeName", SRName.TerminalStartTagAttributeNameErrorAlias);
			Terminal attributeValueText = CreateTerminal(XmlTokenId.AttributeValueText, "StartTagAttributeValueText", SRName.TerminalStartTagAttributeValueTextErrorAlias);
			Terminal attributeValueStart = CreateTerminal(XmlTokenId.AttributeValueStart, "StartTagAttributeValueStartDelimiter", SRName.TerminalStartTagAttributeValueStartDelimiterErrorAlias);
			Terminal attributeValueEnd = CreateTerminal(XmlTokenId.AttributeValueEnd, "StartTagAttributeValueEndDelimiter", SRName.TerminalStartTagAttributeValueEndDelimiterErrorAlias);
			Terminal endTagName = CreateTerminal(XmlTokenId.EndTagName, "EndTagText", SRName.TerminalEndTagTextErrorAlias);
			Terminal endTagStart = CreateTerminal(XmlTokenId.EndTagStart, "EndTagStartDelimiter", SRName.TerminalEndTagStartDelimiterErrorAlias);
			Terminal endTagEnd = CreateTerminal(XmlTokenId.EndTagEnd, "EndTagEndDelimiter", SRName.TerminalEndTagEndDelimiterErrorAlias);
			Terminal commentStart = CreateTerminal(XmlTokenId.CommentStart, "CommentStartDelimiter", SRName.TerminalCommentStartDelimiterErrorAlias);
			Terminal commentText = CreateTerminal(XmlTokenId.CommentText, "CommentText", SRName.TerminalCommentTextErrorAlias);
			Terminal commentEnd = CreateTerminal(XmlTokenId.CommentEnd, "CommentEndDelimiter", SRName.TerminalCommentEndDelimiterErrorAlias);
			Terminal piStart = CreateTerminal(XmlTokenId.ProcessingInstructionStart, "PIStartDelimiter", SRName.TerminalPIStartDelimiterErrorAlias);
			Terminal piText = CreateTerminal(XmlTokenId.ProcessingInstructionText, "PIText", SRName.TerminalPITextErrorAlias);
			Terminal piEnd = CreateTerminal(XmlTokenId.ProcessingInstructionEnd, "PIEndDelimiter", SRName.TerminalPIEndDelimiterErrorAlias);
			Terminal declarationStart = CreateTerminal(XmlTokenId.DeclarationStart, "DeclarationStartDelimiter", SRName.TerminalDeclarationStartDelimiterErrorAlias);
			Terminal declarationText = CreateTerminal(XmlTokenId.DeclarationText, "DeclarationText", SRName.TerminalDeclarationTextErrorAlias);
			Terminal declarationEnd = CreateTerminal(XmlTokenId.DeclarationEnd, "DeclarationEndDelimiter", SRName.TerminalDeclarationEndDelimiterErrorAlias);
			Terminal docTypeStart = CreateTerminal(XmlTokenId.DocumentTypeStart, "DocTypeDeclarationStartDelimiter", SRName.TerminalDocTypeDeclarationStartDelimiterErrorAlias);
			Terminal docTypeText = CreateTerminal(XmlTokenId.DocumentTypeText, "DocTypeDeclarationText", null);
			Terminal docTypeEnd = CreateTerminal(XmlTokenId.DocumentTypeEnd, "DocTypeDeclarationEndDelimiter", SRName.TerminalDocTypeDeclarationEndDelimiterErrorAlias);
			Terminal internalSubsetStart = CreateTerminal(XmlTokenId.InternalSubsetStart, "DocTypeDeclarationInternalSubsetStartDelimiter", SRName.TerminalDocTypeDeclarationInternalSubsetStartDelimiterErrorAlias);
			Terminal internalSubsetText = CreateTerminal(XmlTokenId.InternalSubsetText, "DocTypeDeclarationInternalSubsetText", SRName.TerminalDocTypeDeclarationInternalSubsetTextErrorAlias);
			Terminal internalSubsetEnd = CreateTerminal(XmlTokenId.InternalSubsetEnd, "DocTypeDeclarationInternalSubsetEndDelimiter", SRName.TerminalDocTypeDeclarationInternalSubsetEndDelimiterErrorAlias);
			Terminal cDataStart = CreateTerminal(XmlTokenId.CDataStart, "CDataStartDelimiter", SRName.TerminalCDataStartDelimiterErrorAlias);
			Terminal cDataText = CreateTerminal(XmlTokenId.CDataText, "CDataText", SRName.TerminalCDataTextErrorAlias);
			Terminal cDataEnd = CreateTerminal(XmlTokenId.CDataEnd, "CDataEndDelimiter", SRName.TerminalCDataEndDelimiterErrorAlias);

			// Non-terminals: those given a node factory build that node, the others hand their matches on
			NonTerminal compilationUnit = new NonTerminal("CompilationUnit", () => new CompilationUnit());
			// Elements are built by BuildElement from match positions, so the order of terms in
			// the element production matters.
			NonTerminal element = new NonTerminal("Element", () => new Element());
			NonTerminal attribute = new NonTerminal("ElementAttribute", () => new ElementAttribute());
			NonTerminal endTag = new NonTerminal("EndTag", () => new EndTag());
			// With no node factory, the matches of an unexpected end tag pass to the enclosing
			// node, where GetXmlNodes filters the tokens out.
			NonTerminal unexpectedEndTag = new NonTerminal("UnexpectedEndTag");
			NonTerminal comment = new NonTerminal("Comment", () => new Comment());
			NonTerminal cDataSection = new NonTerminal("CDataSection", () => new CDataSection());
			NonTerminal processingInstruction = new NonTerminal("ProcessingInstruction", () => new ProcessingInstruction());
			NonTerminal declaration = new NonTerminal("Declaration", () => new Declaration());
			// The doctype declaration builds no node of its own either, and
			// RemoveInvalidMatchAction may drop its last match.
			NonTerminal docTypeDeclaration = new NonTerminal("DocTypeDeclaration");

			// Markup that may stand in element content and, but for end tags, at the top level
			Term markup = element
				| comment
				| cDataSection
				| processingInstruction
				| text
				| whiteSpace
				| entity
				| unexpectedEndTag.When(IsUnexpectedEndTag)
				| loneStartTagStart.OnComplete(ReportMissingStartTagNameParseError)
				| loneEndTagStart.OnComplete(ReportMissingEndTagTextParseError);

			// Runs before the production, so the context exists when the first guard reads it;
			// without it, every guard returns false and every action does nothing.
			compilationUnit.InitializeAction = InitializeParserContextAction;
			// Zero or more items are accepted, so empty input still yields a compilation unit, and
			// CheckDocumentAction then reports that there is no root element.
			compilationUnit.Production = (declaration | docTypeDeclaration | markup).ZeroOrMore();
			compilationUnit.CompleteActions.Add(BuildCompilationUnit);
			// Added after the build action, so the document checks run once the top-level nodes
			// have been added.
			compilationUnit.CompleteActions.Add(CheckDocumentAction);

			// An element's content is grouped under the "children" label, from the '>' to its end tag
			Term attributeValue = attributeValueStart + attributeValueText.Optional() + attributeValueEnd;
			// The "children" label lets BuildElement, CloseElementAction and
			// ExtendChildrenRangeAction find the content group. The end tag is consumed only when
			// ClosesInnermostElement agrees it names the innermost open element; otherwise the
			// element ends and an enclosing level sees the same end tag.
			Term elementContent = (startTagEnd + markup.ZeroOrMore() + endTag.When(ClosesInnermostElement).Optional())["children"].When(HasElementContent);
			// OpenElementAction runs as soon as the name matches, so the element is on the stack
			// while its content's guards run. BuildElement and OpenElementAction read the name at
			// Matches[2], after the node and the start delimiter, so inserting a term before the
			// name shifts that index. If neither content nor a start-tag end follows, an expected
			// start-tag end delimiter is reported.
			element.Production = startTagStart
				+ startTagName.OnComplete(OpenElementAction)
				+ (startTagText.OnComplete(SkipWhiteSpaceAction) | attribute).ZeroOrMore()
				+ emptyElementEnd.Optional()
				+ (elementContent | startTagEnd).OnError(ReportExpectingEndTagParseError);
			// Order matters: the content range is extended first, then the stack and tag offsets
			// are updated, and only then does BuildElement read the group.
			element.CompleteActions.Add(ExtendChildrenRangeAction);
			element.CompleteActions.Add(CloseElementAction);
			element.CompleteActions.Add(BuildElement);

			// An attribute is either a name with an optional quoted value or a quoted value alone;
			// in the second case BuildElementAttribute leaves Name unset.
			attribute.Production = (attributeName + attributeValue.Optional()) | attributeValue;
			attribute.CompleteActions.Add(BuildElementAttribute);

			// After the name, either a real end delimiter is checked for '>' or an empty
			// alternative reports the missing delimiter and skips ahead to a start-tag end.
			endTag.Production = endTagStart + endTagName
				+ (endTagEnd.OnComplete(CheckEndTagEndDelimiterAction) | Grammar.Empty.OnComplete(ReportMissingEndTagEndDelimiterParseError));
			// The end delimiter is optional here, so a bare "</name" is still consumed and
			// reported as unexpected.
			unexpectedEndTag.Production = endTagStart + endTagName + endTagEnd.Optional();
			unexpectedEndTag.CompleteActions.Add(ReportUnexpectedEndTagParseError);

			// An unterminated comment, CDATA section or processing instruction skips ahead to the
			// next content start.
			comment.Production = commentStart + commentText.Optional() + commentEnd.OnError(RecoverToContentStart);
			cDataSection.Production = cDataStart + cDataText.Optional() + cDataEnd.OnError(RecoverToContentStart);
			processingInstruction.Production = piStart + piText.Optional() + piEnd.OnError(RecoverToContentStart);
			// Declarations and doctype declarations recover to the next markup start instead,
			// which includes start and end tags.
			declaration.Production = declarationStart + declarationText.Optional() + declarationEnd.OnError(RecoverToMarkupStart);
			docTypeDeclaration.Production = docTypeStart
				+ (docTypeText | (internalSubsetStart + internalSubsetText.Optional() + internalSubsetEnd)).ZeroOrMore()
				+ docTypeEnd.OnError(RecoverToMarkupStart);
			// After the doctype matches, its last match is removed unless the first match's value
			// starts with a resource string.
			docTypeDeclaration.CompleteActions.Add(RemoveInvalidMatchAction);

			this.Root = compilationUnit;
		}

		#region CreateTerminal
		/// <summary>
		/// Creates a terminal whose error messages name it with the specified resource.
		/// </summary>
		/// <param name="tokenId">The ID of the token that the terminal matches.</param>
		/// <param name="key">The key of the terminal, which names it when there is no resource.</param>
		/// <param name="errorAlias">The resource that names the terminal in error messages, if any.</param>
		/// <returns>A new <see cref="Terminal"/>.</returns>
		private static Terminal CreateTerminal(Int32 tokenId, String key, SRName? errorAlias) {
			// The resource text is used when an alias is given, and otherwise the key. For
			// example, the "Text" terminal has a null alias, so its error alias is "Text".
			return new Terminal(tokenId, key) { ErrorAlias = (errorAlias.HasValue ? StringResources.GetString(errorAlias.Value) : key) };
		}
		#endregion // CreateTerminal
	
		#region GetXmlNodes
		/// <summary>
		/// Returns the nodes of the matches that are nodes of the XML AST, leaving out matched tokens.
		/// </summary>
		/// <param name="nodes">The nodes of the matches.</param>
		/// <returns>The nodes of the XML AST.</returns>
		private static IAstNode[] GetXmlNodes(System.Collections.Generic.IEnumerable<IAstNode> nodes) {
			// Keeps only nodes whose ID lies from CompilationUnit to ProcessingInstruction, so
			// this relies on the XML AST IDs forming one contiguous range. Null entries, such as
			// an end-tag slot nulled by CloseElementAction, are skipped.
			return nodes.Where(n => (n != null) && (n.Id >= XmlAstNodeId.CompilationUnit) && (n.Id <= XmlAstNodeId.ProcessingInstruction)).ToArray();
		}
		#endregion // GetXmlNodes
	
		#region BuildCompilationUnit
		/// <summary>
		/// Performs the 'BuildCompilationUnit' action, which adds the top-level nodes to the compilation unit.
		/// </summary>
		/// <param name="state">The current <see cref="IParserState"/>.</param>
		private void BuildCompilationUnit(IParserState state) {
			// Matches[0] holds the node created by the factory, and later matches hold what the
			// production matched.
			CompilationUnit compilationUnit = (CompilationUnit)state.AstNodeBuilder.Matches[0].Node;
			foreach (IAstNode node in GetXmlNodes(state.AstNodeBuilder.Matches.Skip(1).Select(m => m.Node)))
				compilationUnit.Nodes.Add(node);
			// The unit spans the whole snapshot, not just its first to last token, so leading and
			// trailing text is inside it.
			compilationUnit.StartOffset = 0;
			compilationUnit.EndOffset = state.Snapshot.Length;
		}
		#endregion // BuildCompilationUnit
	
		#region BuildElement
		/// <summary>
		/// Performs the 'BuildElement' action, which fills the element with its name, attributes, content and end tag.
		/// </summary>
		/// <param name="state">The current <see cref="IParserState"/>.</param>
		private void BuildElement(IParserState state) {
			// Matches[2] is the start-tag name, following the element node and the start
			// delimiter.
			Element element = (Element)state.AstNodeBuilder.Matches[0].Node;
			element.Name = state.AstNodeBuilder.Matches[2].Node.Value;
			// Skips the node, delimiter and name; of the remaining matches, only ElementAttribute
			// nodes are kept, and tokens and the content group are ignored.
			foreach (IAstNodeMatch match in state.AstNodeBuilder.Matches.Skip(3)) {
				ElementAttribute attribute = match.Node as ElementAttribute;
				if (attribute != null)
					element.Attributes.Add(attribute);
			}

			// The last match labelled "children" is used; an element with no content group gets no
			// Content and no EndTag.
			IAstNodeMatch children = state.AstNodeBuilder.Matches.LastOrDefault(n => (n.Label == "children"));
			if (children != null) {
				System.Collections.Generic.IList<IAstNode> nodes = children.Node.Children;
				// The end tag is the group's last node only if it is an EndTag. If
				// CloseElementAction nulled that slot, or the element ended without one, EndTag is
				// null.
				element.EndTag = nodes[nodes.Count - 1] as EndTag;
				ElementContent content = new ElementContent();
				// Skips nodes[0], the start tag's end that opens the group, and leaves the end tag
				// out of the content nodes.
				foreach (IAstNode node in GetXmlNodes(nodes.Skip(1)))
					if (node != element.EndTag)
						content.Nodes.Add(node);
				// The content runs from the start tag's '>' to the end tag, or to the end of the group
				content.StartOffset = nodes[0].EndOffset;
				// Example: for "<a>x</a>" at offset 0, the '>' ends at 3 and the end tag starts at
				// 4, so the content covers 3 to 4, that is "x". Without an end tag, the content
				// runs to the group's end, as extended by ExtendChildrenRangeAction.
				content.EndOffset = (element.EndTag != null ? element.EndTag.StartOffset : children.Node.EndOffset);
				element.Content = content;
			}
		}
		#endregion // BuildElement
	
		#region BuildElementAttribute
		/// <summary>
		/// Performs the 'BuildElementAttribute' action, which fills the attribute with its name and value text.
		/// </summary>
		/// <param name="state">The current <see cref="IParserState"/>.</param>
		private void BuildElementAttribute(IParserState state) {
			ElementAttribute attribute = (ElementAttribute)state.AstNodeBuilder.Matches[0].Node;
			foreach (IAstNodeMatch match in state.AstNodeBuilder.Matches.Skip(1)) {
				// Token matches carry their token ID as the node ID, which is why the cases use
				// XmlTokenId values.
				switch (match.Node.Id) {
					case XmlTokenId.AttributeName:
						attribute.Name = match.Node.Value;
						break;
					case XmlTokenId.AttributeValueStart:
						// Setting an empty string on the opening quote makes a="" yield an empty
						// TextValue instead of leaving it unset; any value text then overwrites
						// it.
						attribute.TextValue = String.Empty;
						break;
					case XmlTokenId.AttributeValueText:
						attribute.TextValue = match.Node.Value;
						break;
				}
			}
		}
		#endregion // BuildElementAttribute
	
		#region RecoverToMarkupStart
		/// <summary>
		/// Performs the 'RecoverToMarkupStart' action.
		/// </summary>
		/// <param name="state">The current <see cref="IParserState"/>.</param>
		/// <returns>An <see cref="IParserErrorResult"/>.</returns>
		private IParserErrorResult RecoverToMarkupStart(IParserState state) {
			// Skips tokens until the next start of markup, then lets parsing continue from there.
			state.TokenReader.AdvanceTo(new Int32[] {
				XmlTokenId.StartTagStart,
				XmlTokenId.EndTagStart,
				XmlTokenId.DeclarationStart,
				XmlTokenId.CommentStart,
				XmlTokenId.DocumentTypeStart,
				XmlTokenId.ProcessingInstructionStart,
				XmlTokenId.CDataStart
			}
			);
			return ParserErrorResults.Continue;
		}
		#endregion // RecoverToMarkupStart
	
		#region RecoverToContentStart
		/// <summary>
		/// Performs the 'RecoverToContentStart' action.
		/// </summary>
		/// <param name="state">The current <see cref="IParserState"/>.</param>
		/// <returns>An <see cref="IParserErrorResult"/>.</returns>
		private IParserErrorResult RecoverToContentStart(IParserState state) {
			// Element starts are not in this set, so recovery from an unterminated comment skips
			// past later tags until text or another comment, processing instruction or CDATA
			// start.
			state.TokenReader.AdvanceTo(new Int32[] {
				XmlTokenId.CommentStart,
				XmlTokenId.ProcessingInstructionStart,
				XmlTokenId.CDataStart,
				XmlTokenId.Text
			}
			);
			return ParserErrorResults.Continue;
		}
		#endregion // RecoverToContentStart
	
		#region RecoverToStartTagEnd
		/// <summary>
		/// Performs the 'RecoverToStartTagEnd' action.
		/// </summary>
		/// <param name="state">The current <see cref="IParserState"/>.</param>
		/// <returns>An <see cref="IParserErrorResult"/>.</returns>
		private IParserErrorResult RecoverToStartTagEnd(IParserState state) {
			// Skips to the end of the current start tag, either a start-tag end or an
			// empty-element end.
			state.TokenReader.AdvanceTo(new Int32[] {
				XmlTokenId.StartTagEnd,
				XmlTokenId.EmptyElementEnd
			}
			);
			return ParserErrorResults.Continue;
		}
		#endregion // RecoverToStartTagEnd
	
		#region RemoveInvalidMatchAction
		/// <summary>
		/// Performs the 'RemoveInvalidMatchAction' action.
		/// </summary>
		/// <param name="state">The current <see cref="IParserState"/>.</param>
		private void RemoveInvalidMatchAction(IParserState state) {
			// With fewer than two matches there is nothing beyond the first to remove.
			if (state.AstNodeBuilder.Matches.Count < 2)
				return;
	
			String value = state.AstNodeBuilder.Matches[0].Node.Value;
			// The last match is kept only when the first match's value is non-null and starts, by
			// ordinal comparison, with the resource string.
			if ((value == null) || (!value.StartsWith(ResourceStrings.AyI(350), StringComparison.Ordinal)))
				state.AstNodeBuilder.Matches.RemoveAt(state.AstNodeBuilder.Matches.Count - 1);
		}
		#endregion // RemoveInvalidMatchAction
	
		#region IsUnexpectedEndTag
		/// <summary>
		/// Performs the 'IsUnexpectedEndTag' action.
		/// </summary>
		/// <param name="state">The current <see cref="IParserState"/>.</param>
		/// <returns><c>true</c> to continue processing; otherwise, <c>false</c> to cancel processing.</returns>
		private Boolean IsUnexpectedEndTag(IParserState state) {
			// Guards the unexpected-end-tag alternative of markup; returning true lets that
			// alternative consume the end tag.
			XmlParserContext context = state.CustomData as XmlParserContext;
			if (context == null)
				return false;
			
			// Looks at two tokens: an end-tag start followed by either a name or an immediate end
			// delimiter.
			if (state.TokenReader.LookAheadToken.Id == XmlTokenId.EndTagStart) {
				IToken nextToken = state.TokenReader.GetLookAheadToken(2);
				if ((nextToken.Id == XmlTokenId.EndTagName) || (nextToken.Id == XmlTokenId.EndTagEnd)) {
					// The name text is trimmed to match the pushed names; for "</>" the name is
					// null.
					String tagName = (nextToken.Id == XmlTokenId.EndTagName ? state.TokenReader.GetTokenText(nextToken).Trim() : null);
					IAstNode matchingOpenNode = null;
					// Searches all open elements, not only the innermost, for one with this name.
					foreach (IAstNode openNode in context.ElementStack) {
						if (openNode.Value == tagName) {
							matchingOpenNode = openNode;
							break;
						}
					}
					// Example: with b inside a and the look-ahead "</a>", a is found but b is
					// innermost, so this reports that b's end tag is expected and returns false.
					// The end tag is then left to ClosesInnermostElement and the enclosing levels.
					if (matchingOpenNode != null) {
						String currentOpenTagName = context.ElementStack.Peek().Value;
						if (tagName != currentOpenTagName)
							state.ReportError(new ParseError(ParseErrorLevel.Error, StringResources.GetString(SRName.ParseErrorExpectingEndTag, currentOpenTagName), nextToken.PositionRange));
						return false;
					}
					// No open element has this name, for example "</c>" inside a, so the end tag
					// is taken as unexpected and reported by ReportUnexpectedEndTagParseError.
					return true;
				}
			}

			return false;
		}
		#endregion // IsUnexpectedEndTag
	
		#region HasElementContent
		/// <summary>
		/// Performs the 'HasElementContent' action.
		/// </summary>
		/// <param name="state">The current <see cref="IParserState"/>.</param>
		/// <returns><c>true</c> to continue processing; otherwise, <c>false</c> to cancel processing.</returns>
		private Boolean HasElementContent(IParserState state) {
			// Content is parsed only when the look-ahead is a start-tag end exactly one character
			// long; otherwise the plain start-tag end alternative ends the element without
			// content.
			IToken token = state.TokenReader.LookAheadToken;
			if (token.Id == XmlTokenId.StartTagEnd)
				return (token.Length == 1);

			return false;
		}
		#endregion // HasElementContent
	
		#region ClosesInnermostElement
		/// <summary>
		/// Performs the 'ClosesInnermostElement' action.
		/// </summary>
		/// <param name="state">The current <see cref="IParserState"/>.</param>
		/// <returns><c>true</c> to continue processing; otherwise, <c>false</c> to cancel processing.</returns>
		private Boolean ClosesInnermostElement(IParserState state) {
			// Guards the optional end tag of an element's content; true lets this element consume
			// the end tag.
			XmlParserContext context = state.CustomData as XmlParserContext;
			if (context == null)
				return false;
			
			if (state.TokenReader.LookAheadToken.Id == XmlTokenId.EndTagStart) {
				IToken nextToken = state.TokenReader.GetLookAheadToken(2);
				if ((nextToken.Id == XmlTokenId.EndTagName) || (nextToken.Id == XmlTokenId.EndTagEnd)) {
					// True only when the trimmed name equals the innermost open element's name;
					// "</>" never matches here.
					if ((nextToken.Id == XmlTokenId.EndTagName) && (context.ElementStack.Peek().Value == state.TokenReader.GetTokenText(nextToken).Trim()))
						return true;
	
					// Example: for "<a><b></a>", inside b the look-ahead "</a>" does not name b,
					// so b is popped and reported as not closed, with its name's range. Returning
					// false ends b, and a's content then sees "</a>" with a innermost and closes
					// it.
					IAstNode unclosedTagNode = context.ElementStack.Pop();
					state.ReportError(new ParseError(ParseErrorLevel.Error, StringResources.GetString(SRName.ParseErrorTagNotClosed), new TextPositionRange(state.TokenReader.OffsetToPosition(unclosedTagNode.StartOffset.Value), state.TokenReader.OffsetToPosition(unclosedTagNode.EndOffset.Value))));
				}
			}

			return false;
		}
		#endregion // ClosesInnermostElement
	
		#region InitializeParserContextAction
		/// <summary>
		/// Performs the 'InitializeParserContextAction' action.
		/// </summary>
		/// <param name="state">The current <see cref="IParserState"/>.</param>
		private void InitializeParserContextAction(IParserState state) {
			// Each parse gets a fresh context, so no open elements carry over from an earlier
			// parse.
			state.CustomData = new XmlParserContext();
		}
		#endregion // InitializeParserContextAction
	
		#region ExtendChildrenRangeAction
		/// <summary>
		/// Performs the 'ExtendChildrenRangeAction' action.
		/// </summary>
		/// <param name="state">The current <see cref="IParserState"/>.</param>
		private void ExtendChildrenRangeAction(IParserState state) {
			if ((state.TokenReader.LookAheadToken != null)) {
				// Finds the same "children" group that BuildElement reads.
				IAstNodeMatch node = state.AstNodeBuilder.Matches.LastOrDefault(
					n => (n.Label == "children")
				);
				if ((node != null && node.Node != null)) {
					// The group's end only moves forward, to the look-ahead token's start.
					// Example: a group ending at 10 with the next token at 14 now ends at 14, so
					// content without an end tag reaches up to where parsing continues.
					if (!node.Node.EndOffset.HasValue || (node.Node.EndOffset.Value < state.TokenReader.LookAheadToken.StartOffset))
						node.Node.EndOffset = state.TokenReader.LookAheadToken.StartOffset;
				}
			}
		}
		#endregion // ExtendChildrenRangeAction
	
		#region CheckDocumentAction
		/// <summary>
		/// Performs the 'CheckDocumentAction' action.
		/// </summary>
		/// <param name="state">The current <see cref="IParserState"/>.</param>
		private void CheckDocumentAction(IParserState state) {
			XmlParserContext context = state.CustomData as XmlParserContext;
			if (context == null)
				return;
			
			// Elements still open at the end are each popped and reported as not closed, and the
			// root-element checks are skipped.
			if (context.ElementStack.Count > 0) {
				while (context.ElementStack.Count > 0) {
					IAstNode unclosedTagNode = context.ElementStack.Pop();
					state.ReportError(new ParseError(ParseErrorLevel.Error, StringResources.GetString(SRName.ParseErrorTagNotClosed), new TextPositionRange(state.TokenReader.OffsetToPosition(unclosedTagNode.StartOffset.Value), state.TokenReader.OffsetToPosition(unclosedTagNode.EndOffset.Value))));
				}
			} else {
				IAstNode rootNode = state.AstNodeBuilder.RootNode;
				if (rootNode != null) {
					Int32 elementCount = 0;
					Element element = null;
					if (rootNode.HasChildren) {
						// Counts Element children of the root, stopping at the second, so
						// elementCount ends at 0, 1 or 2, and element then refers to the second
						// root when there are two.
						foreach (IAstNode node in rootNode.Children) {
							if (node.Id == XmlAstNodeId.Element) {
								element = node as Element;
								if (element != null) {
									elementCount++;
									if (elementCount > 1)
										break;
								}
							}
						}
					}
	
					// With no root element, the error is placed at the token reader's current
					// offset.
					if (elementCount == 0)
						state.ReportError(new ParseError(ParseErrorLevel.Error, StringResources.GetString(SRName.ParseErrorNoRootElement), new TextPositionRange(state.TokenReader.OffsetToPosition(state.TokenReader.Offset))));
					else if (elementCount == 2)
						state.ReportError(new ParseError(ParseErrorLevel.Error, StringResources.GetString(SRName.ParseErrorMultipleRootElements), new TextPositionRange(state.TokenReader.OffsetToPosition(element.StartOffset.Value + 1), state.TokenReader.OffsetToPosition(element.StartOffset.Value + 1 + (element.Name ?? String.Empty).Length))));
				}
			}

			// Any error reported during the parse, not only those above, marks the document as not
			// well formed.
			if (state.ParseErrors.Any())
				context.IsWellFormed = false;
		}
		#endregion // CheckDocumentAction
	
		#region CloseElementAction
		/// <summary>
		/// Performs the 'CloseElementAction' action.
		/// </summary>
		/// <param name="state">The current <see cref="IParserState"/>.</param>
		private void CloseElementAction(IParserState state) {
			XmlParserContext context = state.CustomData as XmlParserContext;
			if ((context == null) || (context.ElementStack.Count <= 0))
				return;
			
			// The element's last match shows whether a content group was parsed.
			IAstNodeMatch binding = state.AstNodeBuilder.Matches[state.AstNodeBuilder.Matches.Count - 1];
			if (binding.Label != "children") {
				// An element with no content group is closed as soon as it completes, by popping
				// what OpenElementAction pushed.
				context.ElementStack.Pop();
				return;
			}
			if (!binding.Node.HasChildren)
				return;
	
			IAstNode startTagNode = binding.Node.Children[0];
			if (startTagNode != null) {
				if (startTagNode.Id == XmlAstNodeId.StartTag) {
					// When the group's first node has the StartTag ID and a non-empty range, its
					// start is moved one character forward.
					if (startTagNode.StartOffset.HasValue && startTagNode.EndOffset.HasValue && (startTagNode.StartOffset.Value < startTagNode.EndOffset.Value))
						startTagNode.StartOffset = startTagNode.StartOffset.Value + 1;
				}
				else
					startTagNode = null;
			}
	
			IAstNode endTagNode = binding.Node.Children[binding.Node.Children.Count - 1];
			if ((endTagNode == null) || (endTagNode == startTagNode))
				return;
			// A last node that is not an end tag means the element ended without one; the slot is
			// nulled so BuildElement finds no end tag, and the stack is left to
			// ClosesInnermostElement or CheckDocumentAction.
			if (endTagNode.Id != XmlAstNodeId.EndTag) {
				binding.Node.Children[binding.Node.Children.Count - 1] = null;
				return;
			}
	
			// Stretches the first node's end to at least the end tag's start.
			if ((startTagNode != null) && startTagNode.EndOffset.HasValue && endTagNode.StartOffset.HasValue)
				startTagNode.EndOffset = Math.Max(startTagNode.EndOffset.Value, endTagNode.StartOffset.Value);
	
			if (!endTagNode.StartOffset.HasValue || !endTagNode.EndOffset.HasValue)
				return;
	
			String openNodeName = context.ElementStack.Peek().Value;
			Int32 startOffset = endTagNode.StartOffset.Value;
			Int32 endOffset = endTagNode.EndOffset.Value;
			String endTagName;
			// Reads the end tag's text from the snapshot when its range lies inside it, and
			// otherwise from the merged buffer reader, with the length clamped to zero if the end
			// precedes the start.
			if ((startOffset >= 0) && (endOffset <= state.Snapshot.Length))
				endTagName = state.Snapshot.GetSubstring(new TextRange(startOffset, endOffset));
			else
				endTagName = state.Snapshot.GetMergedBufferReader().GetSubstring(startOffset, Math.Max(0, endOffset - startOffset));
	
			// A leading resource string causes two characters to be removed, and a trailing one
			// causes one character to be removed, before trimming.
			if (endTagName.StartsWith(ResourceStrings.AyI(1742), StringComparison.Ordinal))
				endTagName = endTagName.Substring(2);
			if (endTagName.EndsWith(ResourceStrings.AyI(1750), StringComparison.Ordinal))
				endTagName = endTagName.Substring(0, endTagName.Length - 1);
			endTagName = endTagName.Trim();
	
			// Pops only when the end tag names the innermost element exactly, by ordinal
			// comparison; otherwise the stack is unchanged.
			if ((String.Compare(openNodeName, endTagName, StringComparison.Ordinal) == 0))
				context.ElementStack.Pop();
		}
		#endregion // CloseElementAction
	
		#region OpenElementAction
		/// <summary>
		/// Performs the 'OpenElementAction' action.
		/// </summary>
		/// <param name="state">The current <see cref="IParserState"/>.</param>
		private void OpenElementAction(IParserState state) {
			XmlParserContext context = state.CustomData as XmlParserContext;
			// Pushes the name token node, whose Value is compared against end-tag names and whose
			// offsets give the range of not-closed errors.
			if (context != null)
				context.ElementStack.Push(state.AstNodeBuilder.Matches[2].Node);
		}
		#endregion // OpenElementAction
	
		#region CheckEndTagEndDelimiterAction
		/// <summary>
		/// Performs the 'CheckEndTagEndDelimiterAction' action.
		/// </summary>
		/// <param name="state">The current <see cref="IParserState"/>.</param>
		private void CheckEndTagEndDelimiterAction(IParserState state) {
			Int32 offset = state.TokenReader.Token.StartOffset;
			// The matched end-tag end token must start with '>', and offsets outside the snapshot
			// skip the check.
			if ((offset >= 0) && (offset < state.Snapshot.Length) && (state.Snapshot[offset] != '>'))
				state.ReportError(new ParseError(ParseErrorLevel.Error, LLParserSR.GetString(ExpectedItemErrorName, StringResources.GetString(SRName.TerminalEndTagEndDelimiterErrorAlias)), state.TokenReader.Token.PositionRange));
		}
		#endregion // CheckEndTagEndDelimiterAction
	
		#region ReportExpectingEndTagParseError
		/// <summary>
		/// Performs the 'ReportExpectingEndTagParseError' action.
		/// </summary>
		/// <param name="state">The current <see cref="IParserState"/>.</param>
		/// <returns>An <see cref="IParserErrorResult"/>.</returns>
		private IParserErrorResult ReportExpectingEndTagParseError(IParserState state) {
			// The error is placed at the look-ahead token, and the method returns NoReport, unlike
			// the recovery methods, which return Continue.
			state.ReportError(new ParseError(ParseErrorLevel.Error, LLParserSR.GetString(ExpectedItemErrorName, StringResources.GetString(SRName.TerminalStartTagEndDelimiterErrorAlias)), state.TokenReader.LookAheadToken.PositionRange));
			return ParserErrorResults.NoReport;
		}
		#endregion // ReportExpectingEndTagParseError
	
		#region ReportMissingEndTagEndDelimiterParseError
		/// <summary>
		/// Performs the 'ReportMissingEndTagEndDelimiterParseError' action.
		/// </summary>
		/// <param name="state">The current <see cref="IParserState"/>.</param>
		private void ReportMissingEndTagEndDelimiterParseError(IParserState state) {
			// Placed at the current token, the last one matched, which is the end-tag name because
			// the empty alternative consumes nothing.
			state.ReportError(new ParseError(ParseErrorLevel.Error, LLParserSR.GetString(ExpectedItemErrorName, ResourceStrings.AyI(1756)), state.TokenReader.Token.PositionRange));
			// Skips to the end of a start tag; the recovery result is not used here.
			RecoverToStartTagEnd(state);
		}
		#endregion // ReportMissingEndTagEndDelimiterParseError
	
		#region ReportMissingEndTagTextParseError
		/// <summary>
		/// Performs the 'ReportMissingEndTagTextParseError' action.
		/// </summary>
		/// <param name="state">The current <see cref="IParserState"/>.</param>
		private void ReportMissingEndTagTextParseError(IParserState state) {
			// The error covers one character just after the lone delimiter, clamped to the
			// snapshot's end. Example: a delimiter ending at 6 gives 6 to 7, or 6 to 6 if the text
			// is 6 characters long.
			state.ReportError(new ParseError(ParseErrorLevel.Error, LLParserSR.GetString(ExpectedItemErrorName, StringResources.GetString(SRName.TerminalEndTagTextErrorAlias)), new TextPositionRange(state.TokenReader.OffsetToPosition(state.TokenReader.Token.EndOffset), state.TokenReader.OffsetToPosition(Math.Min(state.Snapshot.Length, state.TokenReader.Token.EndOffset + 1)))));
		}
		#endregion // ReportMissingEndTagTextParseError
	
		#region ReportMissingStartTagNameParseError
		/// <summary>
		/// Performs the 'ReportMissingStartTagNameParseError' action.
		/// </summary>
		/// <param name="state">The current <see cref="IParserState"/>.</param>
		private void ReportMissingStartTagNameParseError(IParserState state) {
			// Uses the same one-character range after the lone start-tag delimiter as the end-tag
			// case.
			state.ReportError(new ParseError(ParseErrorLevel.Error, LLParserSR.GetString(ExpectedItemErrorName, StringResources.GetString(SRName.TerminalStartTagNameErrorAlias)), new TextPositionRange(state.TokenReader.OffsetToPosition(state.TokenReader.Token.EndOffset), state.TokenReader.OffsetToPosition(Math.Min(state.Snapshot.Length, state.TokenReader.Token.EndOffset + 1)))));
		}
		#endregion // ReportMissingStartTagNameParseError
	
		#region ReportUnexpectedEndTagParseError
		/// <summary>
		/// Performs the 'ReportUnexpectedEndTagParseError' action.
		/// </summary>
		/// <param name="state">The current <see cref="IParserState"/>.</param>
		private void ReportUnexpectedEndTagParseError(IParserState state) {
			XmlParserContext context = state.CustomData as XmlParserContext;
			if (context == null)
				return;
	
			// With elements open, the message names the end tag of the innermost element instead
			// of the stray one.
			if (context.ElementStack.Count > 0) {
				String openNodeName = context.ElementStack.Peek().Value;
				state.ReportError(new ParseError(ParseErrorLevel.Error, StringResources.GetString(SRName.ParseErrorExpectingEndTag, openNodeName), state.TokenReader.Token.PositionRange));
			} else {
				// With nothing open, the stray end tag's name is read from Matches[1], so the
				// order of terms in the unexpected-end-tag production matters.
				String endTagName = state.AstNodeBuilder.Matches[1].Node.Value;
				state.ReportError(new ParseError(ParseErrorLevel.Error, StringResources.GetString(SRName.ParseErrorNotExpectingEndTag, endTagName), state.TokenReader.Token.PositionRange));
			}
		}
		#endregion // ReportUnexpectedEndTagParseError
	
		#region SkipWhiteSpaceAction
		/// <summary>
		/// Performs the 'SkipWhiteSpaceAction' action.
		/// </summary>
		/// <param name="state">The current <see cref="IParserState"/>.</param>
		private void SkipWhiteSpaceAction(IParserState state) {
			Int32 offset = state.TokenReader.Token.StartOffset;
			// Text inside a start tag must begin with whitespace; other text is reported as a
			// missing attribute name, and the rest of the tag is skipped up to its end.
			if ((offset >= 0) && (offset < state.Snapshot.Length) && (!Char.IsWhiteSpace(state.Snapshot[offset]))) {
				state.ReportError(new ParseError(ParseErrorLevel.Error, LLParserSR.GetString(ExpectedItemErrorName, StringResources.GetString(SRName.TerminalStartTagAttributeNameErrorAlias)), state.TokenReader.Token.PositionRange));
				RecoverToStartTagEnd(state);
			}
		}
		#endregion // SkipWhiteSpaceAction
	
	}

}
