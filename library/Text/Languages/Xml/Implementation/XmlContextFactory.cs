#define CODE_ANALYSIS
using QuaneniaSoftware.Internal;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Lexing;
using QuaneniaSoftware.Text.Languages.Xml.Implementation;
using QuaneniaSoftware.Text.Languages.Xml.Ast.Implementation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Schema;
using QuaneniaSoftware.Text.Parsing;
using System.Collections.ObjectModel;

namespace QuaneniaSoftware.Text.Languages.Xml.Implementation {

	/// <summary>
	/// Creates XML contexts for offsets within a snapshot.
	/// </summary>
	public class XmlContextFactory {

		/// <summary>
		/// Records a namespace declaration attribute on the element information.
		/// </summary>
		/// <param name="elementInfo">The <see cref="XmlElementInfo"/> to apply the namespace declaration to.</param>
		/// <param name="attributeName">The name of the declaring attribute.</param>
		/// <param name="attributeValue">The namespace URI.</param>
		private static void ApplyNamespaceDeclarations(XmlElementInfo elementInfo, string attributeName, string attributeValue) {
			// A name carrying this prefix stores its namespace under the text after the first six
			// characters. Any other xmlns-style name is stored under the empty key.
			if (attributeName.StartsWith(ResourceStrings.AyI(334), StringComparison.Ordinal))
				elementInfo.GetNamespaceDeclarations()[attributeName.Substring(6)] = attributeValue;
			else
				elementInfo.GetNamespaceDeclarations()[string.Empty] = attributeValue;
		}

		/// <summary>
		/// Sets the namespace declarations of the context, keyed by namespace URI.
		/// </summary>
		/// <param name="xmlContext">The XML context to update.</param>
		/// <param name="namespaceDeclarations">The prefix to namespace URI mappings.</param>
		private static void ApplyNamespaceDeclarations(SnapshotXmlContext xmlContext, IDictionary<string, string> namespaceDeclarations) {
			// The mapping is inverted so that it is keyed by URI. When two prefixes share a URI,
			// the one enumerated last wins.
			Dictionary<string, string> declarationsByNamespace = new Dictionary<string, string>();
			foreach (string prefix in namespaceDeclarations.Keys) {
				string namespaceUri = namespaceDeclarations[prefix];
				declarationsByNamespace[namespaceUri] = prefix;
			}
			xmlContext.NamespaceDeclarations = declarationsByNamespace;
		}

		/// <summary>
		/// Populates the specified list with element information from the specified node.
		/// </summary>
		/// <param name="list">The list to populate.</param>
		/// <param name="astNode">The AST node.</param>
		/// <param name="snapshotOffset">The <see cref="TextSnapshotOffset"/> that defines the cursor position.</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private static void BuildElementHierarchy(List<XmlElementInfo> list, IAstNode astNode, TextSnapshotOffset snapshotOffset) {
			// Bail if needed
			if ((astNode == null) || (list.Count > 100))
				return;

			// Only process appropriate nodes
			switch (astNode.Id) {
				case XmlAstNodeId.CompilationUnit:
				case XmlAstNodeId.Element:
				case XmlAstNodeId.ElementContent:
					break;
				default:
					return;
			}

			bool isElement = (astNode.Id == XmlAstNodeId.Element);
			// An element is recorded only when its start lies before the cursor. The element the
			// cursor sits in front of therefore does not count as an ancestor.
			if ((isElement && (astNode.HasChildren)) &&
				(astNode.StartOffset < snapshotOffset.Offset)) {
				QuaneniaSoftware.Text.Languages.Xml.Ast.Implementation.Element element = astNode as QuaneniaSoftware.Text.Languages.Xml.Ast.Implementation.Element;
				if ((element != null) && (element.Name != null) && (element.StartOffset != null)) {
					XmlElementInfo elementInfo = new XmlElementInfo();
					elementInfo.SetAstNode(astNode);
					// The name range starts one character after the element start, past the
					// opening tag character, and spans the untrimmed name length.
					elementInfo.SetNameRange(new TextSnapshotRange(snapshotOffset.Snapshot, element.StartOffset.Value + 1, element.StartOffset.Value + 1 + element.Name.Length));
					elementInfo.SetName(element.Name.Trim());

					#region Process Attributes

					if (element.HasAttributes) {
						foreach (QuaneniaSoftware.Text.Languages.Xml.Ast.Implementation.ElementAttribute attribute in element.Attributes) {
							if ((attribute != null) && (attribute.StartOffset != null) && (attribute.EndOffset != null) && (attribute.Name != null)) {
								string attributeName = attribute.Name.Trim();
								ElementName attributeInfo = new ElementName();
								attributeInfo.SetNameRange(new TextSnapshotRange(snapshotOffset.Snapshot, attribute.StartOffset.Value, attribute.StartOffset.Value + attributeName.Length));
								elementInfo.GetAttributes().Add(attributeInfo);

								// Search for a namespace declaration
								if (attributeName.StartsWith("xmlns", StringComparison.Ordinal)) {
									string attributeValue = (attribute.TextValue ?? string.Empty).Trim();
									ApplyNamespaceDeclarations(elementInfo, attributeName, attributeValue);
								}
							}
						}
					}

					#endregion

					if (element.EndTag != null) {
						if ((element.EndTag.StartOffset != null) && (element.EndTag.EndOffset != null))
							elementInfo.SetEndTagRange(new TextSnapshotRange(snapshotOffset.Snapshot, element.EndTag.StartOffset.Value, element.EndTag.EndOffset.Value));
					}

					list.Add(elementInfo);
				}
			}

			IAstNode childAstNode = astNode.FindChildNode(snapshotOffset.Offset);
			if (childAstNode != null) {
				// Below an element, the recursion only continues into child nodes with id ElementContent.
				// Other node kinds beneath an element never add ancestors.
				if ((!isElement) || (childAstNode.Id == XmlAstNodeId.ElementContent))
					BuildElementHierarchy(list, childAstNode, snapshotOffset);
			}
		}

		/// <summary>
		/// Builds the element hierarchy using the AST and the tokens leading up to the reader position.
		/// </summary>
		/// <param name="reader">The <see cref="ITextSnapshotReader"/> to use.</param>
		/// <param name="parseData">The <see cref="IXmlParseData"/> to process.</param>
		private static IList<XmlElementInfo> BuildElementHierarchy(ITextSnapshotReader reader, IXmlParseData parseData) {
			List<XmlElementInfo> result = new List<XmlElementInfo>();

			// First, the AST offers a mechanism to build a element hierarchy easily.
			//  Let's use that if it's available, since it's faster than tokenizing the document leading up to the first token
			int maxIterations = (((parseData != null) && (parseData.Ast != null)) ? 2 : 100);

			ITextSnapshot astSnapshot = ((parseData != null) ? parseData.Snapshot : null) ?? reader.Snapshot;
			if (parseData != null)
				BuildElementHierarchy(result, parseData.Ast, new TextSnapshotOffset(reader.Snapshot, reader.Offset).TranslateTo(astSnapshot, TextOffsetTrackingMode.Negative));

			// Parse tokens
			//	   The AST will result in a proper element hierarchy, whereas the token parsing below
			//     can result in an element context that is actually in the middle of the element hierarchy
			List<XmlElementInfo> tokenList = new List<XmlElementInfo>();
			Stack<string> removeStack = new Stack<string>();
			while ((maxIterations-- > 0) && (reader.GoToPreviousTokenWithId(XmlTokenId.EndTagName, XmlTokenId.StartTagEnd))) {
				var token = reader.Token;
				if (token != null) {
					// Check for the end of a start tag
					if (reader.Token.Id == XmlTokenId.StartTagEnd) {
						// Check for an empty element tag
						if (token.Length == 2) {
							reader.GoToPreviousTokenWithId(XmlTokenId.StartTagStart);
						}
						else {
							XmlElementInfo startTagElementInfo = GetPartialElementInfo(reader);
							// An end tag seen earlier in the backward scan closes this start tag
							// when the names match. Both are then discarded, because the element
							// is closed before the cursor.
							if (removeStack.Count > 0) {
								if (removeStack.Peek() == startTagElementInfo.GetNameRange().Text.Trim()) {
									removeStack.Pop();
									continue;
								}
							}

							// Only start tags with no pending end tags are open around the cursor.
							// Inserting at index 0 keeps the list ordered from the outermost
							// element to the innermost.
							if (removeStack.Count == 0) {
								tokenList.Insert(0, startTagElementInfo);
							}
						}
					}

					// Otherwise it must be an end tag name
					else if (reader.Token.Id == XmlTokenId.EndTagName) {
						removeStack.Push(reader.TokenText.Trim());
					}
				}
			}

			// Remove remaining items from tokenList for names left on the stack
			if (removeStack.Count > 0) {
				// Names still on the stack are end tags whose start tags were never seen, because
				// the backward scan stopped early. Each such name hides one open element, so that
				// many entries are dropped from the end of the token list. For example, with 3
				// collected entries and 2 leftover names, only the first entry survives. Math.Min
				// keeps RemoveRange inside the list.
				int count = Math.Min(tokenList.Count, removeStack.Count);
				if (count > 0)
					tokenList.RemoveRange(tokenList.Count - count, count);
			}

			// Finally, compare what we got from the AST and from the tokenized finding and throw any extras out
			if ((tokenList.Count > 0)) {
				// The first tokenizer entry is translated into the AST snapshot so that its
				// offsets can be compared with the AST entries. AST entries that start at or after
				// it overlap the tokenizer's view of the hierarchy.
				TextSnapshotRange tokenListStartRange = tokenList[0].GetNameRange().TranslateTo(astSnapshot, TextRangeTrackingModes.Default);
				int resultListIndex = 0;
				for (; (resultListIndex < result.Count); resultListIndex++) {
					if (result[resultListIndex].GetNameRange().StartOffset >= tokenListStartRange.StartOffset)
						break;
				}
				if (resultListIndex < result.Count) {
					// Copy from AST to fill in missing things from tokenizer
					for (int i = resultListIndex; i < result.Count; i++) {
						if ((i - resultListIndex) >= tokenList.Count)
							break;

						// The tokenizer entries are paired with the overlapping AST entries by
						// position. Each tokenizer entry takes the AST node and end tag range,
						// which the partial tokenizer scan cannot supply.
						tokenList[i - resultListIndex].SetAstNode(result[i].GetAstNode());
						tokenList[i - resultListIndex].SetEndTagRange(result[i].GetEndTagRange());
					}

					// The overlapping AST entries are removed so that each element appears only
					// once once the tokenizer entries are appended.
					result.RemoveRange(resultListIndex, result.Count - resultListIndex);
				}

				// Add what we did from the tokenizer
				result.AddRange(tokenList);
			}

			return result;
		}

		/// <summary>
		/// Initializes the schema attribute of the specified attribute context.
		/// </summary>
		/// <param name="schemaResolver">The <see cref="IXmlSchemaResolver"/> to use.</param>
		/// <param name="targetAttributeContext">The <see cref="XmlAttributeContextImpl"/> to modify.</param>
		private static void GetSchemaInformation(IXmlSchemaResolver schemaResolver, XmlAttributeContextImpl targetAttributeContext) {
			if (schemaResolver == null) return;

			if ((targetAttributeContext.Element != null) && (targetAttributeContext.Element.SchemaElement != null)) {
				XmlSchemaComplexType complexType = targetAttributeContext.Element.SchemaElement.ElementSchemaType as XmlSchemaComplexType;
				if ((complexType != null) && (complexType.AttributeUses != null)) {
					// The first matching attribute use wins, and the rest are not examined.
					foreach (XmlSchemaObject field in complexType.AttributeUses.Values) {
						XmlSchemaAttribute schemaAttribute = field as XmlSchemaAttribute;
						if (schemaAttribute != null) {
							schemaAttribute = schemaResolver.ResolveSchemaAttribute(schemaAttribute);
							// The qualified name is compared when the attribute's namespace
							// differs from its element's namespace, or when the schema attribute
							// is declared globally. Otherwise the local name is compared.
							string attributeName = (((targetAttributeContext.Element.Namespace != targetAttributeContext.Namespace) || (schemaAttribute.Parent is XmlSchema)) ? targetAttributeContext.QualifiedName.ToString() : targetAttributeContext.Name);
							if (schemaAttribute.QualifiedName.ToString() == attributeName) {
								targetAttributeContext.SchemaAttribute = schemaAttribute;
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Creates new element information based on the current reader position.
		/// </summary>
		/// <param name="reader">The <see cref="ITextSnapshotReader"/> to use.</param>
		/// <returns>A new <see cref="XmlElementInfo"/>.</returns>
		private static XmlElementInfo GetPartialElementInfo(ITextSnapshotReader reader) {
			int[] tokenIds = new int[] { XmlTokenId.AttributeName, XmlTokenId.StartTagName, XmlTokenId.StartTagStart };

			XmlElementInfo elementInfo = new XmlElementInfo();

			while (reader.GoToPreviousTokenWithId(tokenIds)) {
				if (reader.Token.Id != XmlTokenId.AttributeName)
					break;

				string attributeName = reader.TokenText.Trim();

				ElementName attributeInfo = new ElementName();
				attributeInfo.SetNameRange(new TextSnapshotRange(reader.Snapshot, reader.Token.TextRange));
				elementInfo.GetAttributes().Add(attributeInfo);
				if (attributeName.StartsWith("xmlns", StringComparison.Ordinal)) {
					// The reader looks ahead to the attribute value, then walks back to the saved
					// offset. The finally block restores the position even if reading throws, so
					// the caller's backward scan resumes at the same token.
					int currentOffset = reader.Offset;
					string attributeValue = null;
					try {
						reader.GoToNextTokenWithId(XmlTokenId.AttributeName, XmlTokenId.AttributeValueText, XmlTokenId.StartTagEnd);
						if (reader.Token.Id == XmlTokenId.AttributeValueText)
							attributeValue = reader.TokenText.Trim();
					}
					finally {
						while (reader.Offset > currentOffset)
							reader.ReadTokenReverse();
					}

					// A declaration without a captured value is left out, rather than being
					// recorded with a null URI.
					if (attributeValue != null)
						ApplyNamespaceDeclarations(elementInfo, attributeName, attributeValue);
				}
			}

			// When no element name token was found, the name range collapses to an empty range at
			// the end of the stopping token.
			if (reader.Token.Id == XmlTokenId.StartTagName) {
				elementInfo.SetNameRange(new TextSnapshotRange(reader.Snapshot, reader.Token.TextRange));
				reader.GoToPreviousTokenWithId(XmlTokenId.StartTagStart);
			}
			else
				elementInfo.SetNameRange(new TextSnapshotRange(reader.Snapshot, reader.Token.EndOffset));

			return elementInfo;
		}

		/// <summary>
		/// Populates the XML context using the specified state.
		/// </summary>
		/// <param name="xmlContext">The XML context to populate.</param>
		/// <param name="elementHierarchy">The element hierarchy for context.</param>
		/// <param name="targetElementInfo">Information about the target element.</param>
		/// <param name="targetAttributeName">Information about the target attribute.</param>
		/// <param name="namespacePrefixMappings">The default namespace prefix mappings.</param>
		private static void Initialize(SnapshotXmlContext xmlContext, IList<XmlElementInfo> elementHierarchy, XmlElementInfo targetElementInfo, ElementName targetAttributeName, IDictionary<string, string> namespacePrefixMappings) {
			if (xmlContext == null)
				return;

			// The resolver's default mappings are copied first. ElementContext construction
			// receives this same dictionary, so declarations in the hierarchy are added on top of
			// the defaults.
			Dictionary<string, string> namespaceDeclarations = new Dictionary<string, string>();
			if (namespacePrefixMappings != null) {
				foreach (KeyValuePair<string, string> mapping in namespacePrefixMappings)
					namespaceDeclarations[mapping.Key] = mapping.Value;
			}

			// Apply element hierarchy
			if (((elementHierarchy != null) && (elementHierarchy.Count > 0)) || (targetElementInfo != null)) {
				List<ElementContext> list = new List<ElementContext>();

				// Add element hierarchy information
				if (elementHierarchy != null) {
					List<IXmlElementContext> collection = new List<IXmlElementContext>();

					foreach (XmlElementInfo elementInfo in elementHierarchy) {
						ElementContext elementContextForCurrentDoc = new ElementContext(elementInfo, namespaceDeclarations);
						collection.Add(elementContextForCurrentDoc);
						list.Add(elementContextForCurrentDoc);
					}
					xmlContext.ElementHierarchy = new ReadOnlyCollection<IXmlElementContext>(collection);
				}

				// Add target information
				if (targetElementInfo != null) {
					ElementContext targetElementContextForCurrentDoc = new ElementContext(targetElementInfo, namespaceDeclarations);
					xmlContext.TargetElement = targetElementContextForCurrentDoc;
					list.Add(targetElementContextForCurrentDoc);
				}

				#region Gather attributes

				List<XmlAttributeContextImpl> attributes = new List<XmlAttributeContextImpl>();

				foreach (ElementContext elementContextForCurrentDoc in list) {
					if (elementContextForCurrentDoc.Attributes.Count > 0) {
						foreach (XmlAttributeContextImpl attributeContextForCurrentDoc in elementContextForCurrentDoc.Attributes.Values) {
							attributes.Add(attributeContextForCurrentDoc);
						}
					}
				}

				// Target attribute
				if (targetAttributeName != null) {
					XmlAttributeContextImpl targetAttributeContextForCurrentDoc = new XmlAttributeContextImpl(targetAttributeName, xmlContext.TargetElement, namespaceDeclarations);
					xmlContext.TargetAttribute = targetAttributeContextForCurrentDoc;
					attributes.Add(targetAttributeContextForCurrentDoc);
				}

				#endregion

				// Create schema information
				if (xmlContext.SchemaResolver != null) {
					// Detect our top-level element
					int index = 0;
					// Schema matching starts at the outermost element, which is resolved as a
					// global element. Each descendant is then resolved as a child of the nearest
					// element that did match.
					list[index].SchemaElement = xmlContext.SchemaResolver.GetGlobalSchemaElement(list[index].QualifiedName);

					// Continue through the descendants
					XmlSchemaElement schemaElement = list[index].SchemaElement;
					// The walk stops once the outermost element has no schema element. Deeper
					// levels are left unresolved, because there is no parent to search from.
					while ((schemaElement != null) && (++index < list.Count)) {
						list[index].SchemaElement = xmlContext.SchemaResolver.GetChildSchemaElement(schemaElement, list[index].QualifiedName);
						if (list[index].SchemaElement != null)
							schemaElement = list[index].SchemaElement;
					}

					foreach (XmlAttributeContextImpl attributeContext in attributes) {
						GetSchemaInformation(xmlContext.SchemaResolver, attributeContext);
					}
				}
			}

			// Apply namespace declarations
			ApplyNamespaceDeclarations(xmlContext, namespaceDeclarations);
		}

		/// <summary>
		/// Populates the context type and initialization range using the specified state.
		/// </summary>
		/// <param name="reader">The <see cref="ITextSnapshotReader"/> to use.</param>
		/// <param name="context">The XML context to populate.</param>
		/// <returns>The target attribute, if any.</returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private static ElementName UpdateContext(ITextSnapshotReader reader, SnapshotXmlContext context) {
			bool isAttributePosition;
			ElementName targetAttributeName = null;
			// Try to figure out our attribute context
			if (reader.Token != null) {
				switch (reader.Token.Id) {
					case -1:
					case 12000:
					case XmlTokenId.Entity:
					case XmlTokenId.Text:
					case XmlTokenId.WhiteSpace:
					case XmlTokenId.LoneEndTagStart:
					case XmlTokenId.LoneStartTagStart:
					case XmlTokenId.StartTagStart:
					case XmlTokenId.EndTagStart:
					case XmlTokenId.CommentStart:
					case XmlTokenId.ProcessingInstructionStart:
					case XmlTokenId.DocumentTypeStart:
					case XmlTokenId.CDataStart:
						context.Type = XmlContextType.Default;
						// Inside a Text token, the whole token is the initialization
						// range rather than the bare cursor offset.
						if ((reader.Token.Id == XmlTokenId.Text) && (!reader.IsAtTokenStart)) {
							context.InitializationSnapshotRange = new TextSnapshotRange(reader.Snapshot, reader.Token.TextRange);
						}
						else if (reader.IsAtTokenStart) {
							// At the start of a token, the token just before the cursor decides
							// the context. The reader is stepped back onto that token so that
							// later scans begin from it.
							IToken peekTargetToken = reader.PeekTokenReverse();
							if (peekTargetToken != null) {
								if (peekTargetToken.Id == XmlTokenId.LoneStartTagStart) {
									context.Type = XmlContextType.StartTagName;
									context.InitializationSnapshotRange = new TextSnapshotRange(reader.Snapshot, new TextRange(peekTargetToken.EndOffset, context.SnapshotOffset.Offset));
									reader.ReadTokenReverse();
								}
								else if (peekTargetToken.Id == XmlTokenId.LoneEndTagStart) {
									context.Type = XmlContextType.EndTagName;
									context.InitializationSnapshotRange = new TextSnapshotRange(reader.Snapshot, new TextRange(peekTargetToken.EndOffset, context.SnapshotOffset.Offset));
									reader.ReadTokenReverse();
								}
								else {
									context.InitializationSnapshotRange = new TextSnapshotRange(context.SnapshotOffset);
								}
							}
							else {
								context.InitializationSnapshotRange = new TextSnapshotRange(context.SnapshotOffset);
							}
						}
						else {
							context.InitializationSnapshotRange = new TextSnapshotRange(context.SnapshotOffset);
						}
						break;

					case XmlTokenId.EndTagName:
						context.Type = XmlContextType.EndTagName;
						context.InitializationSnapshotRange = new TextSnapshotRange(reader.Snapshot, reader.Token.TextRange);
						break;

					case XmlTokenId.EndTagEnd:
						if (!reader.IsAtTokenStart)
							break;

						reader.ReadTokenReverse();
						if ((reader.Token != null) && (reader.Token.Id == XmlTokenId.EndTagName)) {
							context.Type = XmlContextType.EndTagName;
							context.InitializationSnapshotRange = new TextSnapshotRange(reader.Snapshot, reader.Token.TextRange);
						}
						break;

					case XmlTokenId.StartTagName:
						context.Type = XmlContextType.StartTagName;
						context.InitializationSnapshotRange = new TextSnapshotRange(reader.Snapshot, reader.Token.TextRange);
						break;

					case XmlTokenId.AttributeName:
						context.Type = XmlContextType.StartTagAttributeName;
						context.InitializationSnapshotRange = new TextSnapshotRange(reader.Snapshot, reader.Token.TextRange);
						targetAttributeName = new ElementName();
						targetAttributeName.SetNameRange(new TextSnapshotRange(reader.Snapshot, reader.Token.TextRange));
						break;

					case XmlTokenId.AttributeValueStart:
						if (!reader.IsAtTokenStart)
							break;

						reader.ReadTokenReverse();
						if ((reader.Token == null) || (reader.Token.Id != XmlTokenId.AttributeName))
							break;

						context.Type = XmlContextType.StartTagAttributeName;
						context.InitializationSnapshotRange = new TextSnapshotRange(reader.Snapshot, reader.Token.TextRange);
						targetAttributeName = new ElementName();
						targetAttributeName.SetNameRange(new TextSnapshotRange(reader.Snapshot, reader.Token.TextRange));
						break;

					case XmlTokenId.AttributeValueText:
					case XmlTokenId.AttributeValueEnd:
						if (reader.Token.Id == XmlTokenId.AttributeValueEnd) {
							context.InitializationSnapshotRange = new TextSnapshotRange(reader.Snapshot, reader.Token.StartOffset);
							// The reader moves back onto the AttributeValueText token when it directly
							// precedes the cursor token, so the value range comes from it.
							if (reader.PeekTokenReverse().Id == XmlTokenId.AttributeValueText) {
								reader.GoToPreviousToken();
							}
						}

						if (reader.Token.Id == XmlTokenId.AttributeValueText) {
							reader.GoToCurrentTokenStart();
							// The value range is clipped to the current line, so a value that has
							// not been closed does not extend the range across later lines.
							context.InitializationSnapshotRange = new TextSnapshotRange(reader.Snapshot, reader.Token.StartOffset, Math.Min(reader.Token.EndOffset, reader.SnapshotLine.EndOffset));
						}
						// Two steps back from the value are expected to reach the attribute name,
						// with an extra step when a StartTagText token lies in between. If no
						// name is found, the context is recorded as an uncaptured value.
						if ((reader.GoToPreviousToken()) && (reader.GoToPreviousToken())) {
							if (reader.Token.Id == XmlTokenId.StartTagText)
								reader.GoToPreviousToken();
							if (reader.Token.Id == XmlTokenId.AttributeName) {
								targetAttributeName = new ElementName();
								targetAttributeName.SetNameRange(new TextSnapshotRange(reader.Snapshot, reader.Token.TextRange));
							}
						}
						context.Type = (targetAttributeName != null ? XmlContextType.StartTagAttributeValue : XmlContextType.AttributeValueNotCaptured);
						break;

					case XmlTokenId.StartTagText:
					case XmlTokenId.StartTagEnd:
						isAttributePosition = true;
						// Here isAttributePosition records whether the cursor follows an attribute name or a
						// StartTagText token. When it does not, the position counts as other
						// start-tag content instead of an attribute name.
						if ((reader.Token.Id == XmlTokenId.StartTagText) && (reader.IsAtTokenStart)) {
							if (reader.PeekTokenReverse().Id != XmlTokenId.AttributeName)
								isAttributePosition = false;
						}
						else if (reader.Token.Id == XmlTokenId.StartTagEnd) {
							switch (reader.PeekTokenReverse().Id) {
								case XmlTokenId.StartTagText:
								case XmlTokenId.AttributeName:
									break;
								default:
									isAttributePosition = false;
									break;
							}
						}
						reader.GoToPreviousToken();
						if (reader.Token.Id == XmlTokenId.StartTagStart) {
							context.Type = XmlContextType.StartTagName;
							context.InitializationSnapshotRange = new TextSnapshotRange(reader.Snapshot, reader.Token.EndOffset, context.SnapshotOffset.Offset);
						}
						else if ((reader.Token.Id == XmlTokenId.StartTagName) && (context.SnapshotOffset.Offset == reader.Token.EndOffset)) {
							context.Type = XmlContextType.StartTagName;
							context.InitializationSnapshotRange = new TextSnapshotRange(reader.Snapshot, reader.Token.TextRange);
						}
						else if (isAttributePosition) {
							context.Type = XmlContextType.StartTagAttributeName;
							if (reader.Token.Id == XmlTokenId.AttributeName) {
								context.InitializationSnapshotRange = new TextSnapshotRange(reader.Snapshot, reader.Token.TextRange);
								targetAttributeName = new ElementName();
								targetAttributeName.SetNameRange(new TextSnapshotRange(reader.Snapshot, reader.Token.TextRange));
							}
							else {
								context.InitializationSnapshotRange = new TextSnapshotRange(context.SnapshotOffset);
							}
						}
						else {
							context.Type = XmlContextType.StartTagOther;
							context.InitializationSnapshotRange = new TextSnapshotRange(context.SnapshotOffset);
						}
						break;

					default:
						switch (reader.Token.LexicalStateId) {
							case XmlLexicalStateId.Default:
								if (reader.IsAtSnapshotEnd) {
									context.Type = XmlContextType.Default;
									context.InitializationSnapshotRange = new TextSnapshotRange(context.SnapshotOffset);
								}
								break;

							case XmlLexicalStateId.StartTag:
							case XmlLexicalStateId.StartTagAttributeDoubleQuoteValue:
							case XmlLexicalStateId.StartTagAttributeSingleQuoteValue:
								// Tokens in the start tag and attribute value states are classified by the previous
								// token. A start tag opener means the name is being typed;
								// anything else means an attribute name.
								reader.GoToPreviousToken();
								if (reader.Token.Id == XmlTokenId.StartTagStart)
									context.Type = XmlContextType.StartTagName;
								else
									context.Type = XmlContextType.StartTagAttributeName;
								context.InitializationSnapshotRange = new TextSnapshotRange(context.SnapshotOffset);
								break;
						}
						break;
				}
			}
			return targetAttributeName;
		}

		/// <summary>
		/// Creates an <see cref="IXmlContext"/> based on the specified snapshot and offset.
		/// </summary>
		/// <param name="snapshotOffset">The <see cref="TextSnapshotOffset"/> to use.</param>
		/// <returns>A new <see cref="IXmlContext"/>.</returns>
		[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
		public IXmlContext CreateContext(TextSnapshotOffset snapshotOffset) {

			ICodeDocument document = snapshotOffset.Snapshot.Document as ICodeDocument;
			// Contexts are only produced for code documents. Any other document yields null.
			if (document == null) return null;

			ITextSnapshotReader reader = snapshotOffset.Snapshot.GetReader(snapshotOffset.Offset);
			if (reader == null) return null;

			IXmlSchemaResolver schemaResolver = null;

			var language = reader.Language;
			if (language != null) schemaResolver = language.GetService<IXmlSchemaResolver>();

			// Extract the raw context from the source
			SnapshotXmlContext context = new SnapshotXmlContext(snapshotOffset, schemaResolver);
			ElementName targetAttributeName = UpdateContext(reader, context);

			// Get the target element when within a start tag
			XmlElementInfo targetElementInfo = null;
			XmlContextType xmlContextType = context.Type;
			if ((xmlContextType == XmlContextType.StartTagName) || (xmlContextType == XmlContextType.StartTagAttributeName) ||
				(xmlContextType == XmlContextType.StartTagAttributeValue) || (xmlContextType == XmlContextType.AttributeValueNotCaptured) ||
				(xmlContextType == XmlContextType.StartTagOther)) {
				if (reader.Token == null)
					targetElementInfo = GetPartialElementInfo(reader);
				else if (reader.Token.Id != XmlTokenId.LoneStartTagStart) {
					// The reader moves forward to the end of the tag so that GetPartialElementInfo
					// can collect every attribute while scanning backward.
					if (reader.Token.Id != XmlTokenId.StartTagEnd)
						reader.GoToNextTokenWithId(XmlTokenId.StartTagEnd, XmlTokenId.EmptyElementEnd);
					targetElementInfo = GetPartialElementInfo(reader);
				}
			}

			// Extract the element hierarchy
			IList<XmlElementInfo> elementHierarchy = BuildElementHierarchy(reader, document.ParseData as IXmlParseData);

			// Populate the context
			Initialize(context, elementHierarchy, targetElementInfo, targetAttributeName, schemaResolver != null ? schemaResolver.DefaultNamespacePrefixMappings : null);

			return context;
		}
	}
}
