namespace QuaneniaSoftware.Text.Languages.Xml.Implementation
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using QuaneniaSoftware.Internal;
	using QuaneniaSoftware.Text.Languages.Xml.Ast.Implementation;
	using QuaneniaSoftware.Text.Parsing;
	using QuaneniaSoftware.Text.Parsing.LLParser;
	using QuaneniaSoftware.Text.Parsing.LLParser.Implementation;
	using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt;
	using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.Implementation;

	/// <summary>
	/// Provides <see cref="INavigableSymbol"/> instances for XML markup.
	/// </summary>
	public class XmlNavigableSymbolProvider : INavigableSymbolProvider {

		/// <summary>
		/// These ids must match the node ids the XML parser assigns; the switches below compare
		/// against them instead of testing types first.
		/// </summary>
		private const int CompilationUnitNodeId = XmlAstNodeId.CompilationUnit;
		private const int ElementNodeId = XmlAstNodeId.Element;

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlNavigableSymbolProvider"/> class.
		/// </summary>
		public XmlNavigableSymbolProvider() {
			Bootstrap.Initialize();
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private void AddChildNavigableSymbols(IList<INavigableSymbol> symbols, ITextSnapshot snapshot, IAstNode astNode, INavigableSymbol parentSymbol) {
			// With no parent symbol or no tree there is nothing to expand, so the list is left
			// empty.
			if ((astNode != null) && (parentSymbol != null)) {
				// Navigate to the element
				var elementNode = astNode.FindDescendantNode(parentSymbol.NavigationSnapshotOffset.HasValue ? (int)parentSymbol.NavigationSnapshotOffset.Value : parentSymbol.SnapshotRange.StartOffset);
				// The lookup lands on the innermost node at the offset, which may be an attribute
				// or text rather than the element, in which case nothing is added.
				if ((elementNode != null) && (elementNode.Id == ElementNodeId)) {
					var element = elementNode as Element;
					if (element != null) {
						// Add the element symbol
						var symbol = this.CreateElementSymbol(element, snapshot, 0);
						if (symbol != null)
							symbols.Add(symbol);

						// Add all attributes
						if (element.HasAttributes) {
							foreach (var attribute in element.Attributes) {
								if (attribute != null) {
									symbol = this.CreateAttributeSymbol(attribute, snapshot, 1);
									if (symbol != null)
										symbols.Add(symbol);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// When list is null every child element down to maxLevel is expanded; otherwise only the
		/// child matching list[hierarchyLevel] is expanded, so a single path through the tree is
		/// followed.
		/// </summary>
		private void AddNavigableSymbols(IList<INavigableSymbol> symbols, ITextSnapshot snapshot, IAstNode astNode, List<Element> list, int hierarchyLevel, int maxLevel) {
			if (astNode != null) {
				IEnumerable<IAstNode> childNodes = null;

				switch (astNode.Id) {
					case CompilationUnitNodeId:
						var compilationUnit = astNode as CompilationUnit;
						if ((compilationUnit != null) && compilationUnit.HasNodes)
							childNodes = compilationUnit.Nodes;
						break;
					case ElementNodeId:
						var element = astNode as Element;
						if ((element != null) && (element.Content != null) && element.Content.HasNodes)
							childNodes = element.Content.Nodes;
						break;
				}

				if (childNodes != null) {
					foreach (var childNode in childNodes) {
						if (childNode != null) {
							if (childNode.Id == ElementNodeId) {
								var childElement = childNode as Element;
								if (childElement != null) {
									var symbol = this.CreateElementSymbol(childElement, snapshot, hierarchyLevel);
									if (symbol != null)
										symbols.Add(symbol);

									// hierarchyLevel < maxLevel keeps list[hierarchyLevel] in
									// range, since maxLevel equals list.Count when a list is
									// passed.
									if ((hierarchyLevel < maxLevel) && ((list == null) || (list[hierarchyLevel] == childElement)))
										this.AddNavigableSymbols(symbols, snapshot, childElement, list, hierarchyLevel + 1, maxLevel);
								}
							}
						}
					}
				}
			}
		}

		private void AddParentNavigableSymbols(IList<INavigableSymbol> symbols, ITextSnapshot snapshot, TextSnapshotOffset snapshotOffset, IAstNode astNode) {
			if (astNode != null) {
				// Parse data may lack a snapshot, so the offset's own snapshot is used instead.
				if (snapshot == null)
					snapshot = snapshotOffset.Snapshot;
				// Offsets are translated only within the same document; translating across
				// documents would not be valid.
				if (snapshot.Document == snapshotOffset.Snapshot.Document)
					snapshotOffset = snapshotOffset.TranslateTo(snapshot, TextOffsetTrackingMode.Negative);

				// Navigate to the node
				astNode = astNode.FindDescendantNode((int)snapshotOffset) ?? astNode;

				// Gather context
				List<Element> contextElements = null;
				// Walking up through the parents with Insert(0, ...) leaves contextElements
				// ordered outermost first.
				while (astNode != null) {
					switch (astNode.Id) {
						case CompilationUnitNodeId:
							// Reaching the root without any enclosing element means the offset is
							// outside every element, so only the top-level elements and one level
							// below them are listed.
							if (contextElements == null) {
								// Show the top-level elements
								this.AddNavigableSymbols(symbols, snapshot, astNode, null, 0, 1);
								return;
							}
							break;
						case ElementNodeId: {
							var element = astNode as Element;
							if (element != null) {
								if (contextElements == null)
									contextElements = new List<Element>();
								contextElements.Insert(0, element);
							}
							break;
						}
					}

					astNode = astNode.Parent;
				}

				// For example, with the caret inside a/b/c the list is [a, b, c]; a is added at
				// level 0 and expansion follows b, then c, listing the siblings seen at each
				// level.
				if (contextElements != null) {
					// Add the highest element
					var topElement = contextElements[0];
					var highestSymbol = this.CreateElementSymbol(topElement, snapshot, 0);
					if (highestSymbol != null)
						symbols.Add(highestSymbol);

					// Add navigational symbols
					this.AddNavigableSymbols(symbols, snapshot, topElement, contextElements, 1, contextElements.Count);
				}
			}
		}

		/// <summary>
		/// Creates an <see cref="INavigableSymbol"/> instance for the specified node.
		/// </summary>
		/// <param name="astNode">The node for which to create a navigable symbol.</param>
		/// <param name="snapshot">The snapshot that contains parse data.</param>
		/// <param name="hierarchyLevel">The level of the symbol in the hierarchy.</param>
		/// <returns>The created <see cref="INavigableSymbol"/> instance.</returns>
		[SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider.Escape(System.String)")]
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "ast")]
		protected virtual INavigableSymbol CreateAttributeSymbol(ElementAttribute astNode, ITextSnapshot snapshot, int hierarchyLevel) {
			if (astNode == null)
				throw new ArgumentNullException("astNode");

			// A null name becomes an empty label rather than an exception.
			var name = (astNode.Name ?? string.Empty).Trim();
			var symbol = new NavigableSymbol() {
				HierarchyLevel = Math.Max(0, hierarchyLevel), 
			};
			if (astNode.StartOffset != null) {
				// Attributes navigate to their start offset, unlike elements, which skip one
				// character.
				symbol.NavigationSnapshotOffset = new TextSnapshotOffset(snapshot, astNode.StartOffset.Value);
				if (astNode.EndOffset != null)
					symbol.SnapshotRange = new TextSnapshotRange(snapshot, astNode.StartOffset.Value, astNode.EndOffset.Value);
			}
			symbol.ContentProvider = new QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider("<img src=\"res://Xml/ElementAttribute.png\" /> <span>" + QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider.Escape(name));
			return symbol;
		}

		/// <summary>
		/// Creates an <see cref="INavigableSymbol"/> instance for the specified node.
		/// </summary>
		/// <param name="astNode">The node for which to create a navigable symbol.</param>
		/// <param name="snapshot">The snapshot that contains parse data.</param>
		/// <param name="hierarchyLevel">The level of the symbol in the hierarchy.</param>
		/// <returns>The created <see cref="INavigableSymbol"/> instance.</returns>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "ast")]
		[SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider.Escape(System.String)")]
		protected virtual INavigableSymbol CreateElementSymbol(Element astNode, ITextSnapshot snapshot, int hierarchyLevel) {
			if (astNode == null)
				throw new ArgumentNullException("astNode");

			var name = (astNode.Name ?? string.Empty).Trim();
			var symbol = new NavigableSymbol() {
				HierarchyLevel = Math.Max(0, hierarchyLevel), 
			};
			if (astNode.StartOffset != null) {
				// The +1 moves past the opening '<' so navigation lands on the element name, and
				// child lookups through FindDescendantNode resolve to this element.
				symbol.NavigationSnapshotOffset = new TextSnapshotOffset(snapshot, astNode.StartOffset.Value + 1);
				if (astNode.EndOffset != null)
					symbol.SnapshotRange = new TextSnapshotRange(snapshot, astNode.StartOffset.Value, astNode.EndOffset.Value);
			}
			symbol.ContentProvider = new QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider("<img src=\"res://Xml/Element.png\" /> <span>" + QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider.Escape(name));
			return symbol;
		}

		/// <summary>
		/// Returns data for a navigation toolbar that indicates the current navigable symbol at the specified offset.
		/// </summary>
		/// <param name="context">The <see cref="INavigableRequestContext"/>.</param>
		/// <param name="snapshotOffset">The <see cref="TextSnapshotOffset"/> to check for navigation data.</param>
		/// <param name="parentSymbol">The parent symbol that contains the current context in the hierarchy.</param>
		/// <returns>An <see cref="INavigableSymbolSet"/> containing requested data if available or <see langword="null"/>.</returns>
		public virtual INavigableSymbolSet GetSymbols(INavigableRequestContext context, TextSnapshotOffset snapshotOffset, INavigableSymbol parentSymbol) {
			if (context == null)
				throw new ArgumentNullException("context");
			else if (snapshotOffset.IsDeleted)
				throw new ArgumentOutOfRangeException("snapshotOffset");

			// Only the symbol selector context is served; other contexts receive an empty set
			// rather than null.
			if (context != NavigableRequestContexts.NavigableSymbolSelector)
				return new NavigableSymbolSet(null);

			var document = snapshotOffset.Snapshot.Document as ICodeDocument;
			var parseData = ((document != null) ? document.ParseData as IXmlParseData : null);
			if ((parseData == null) || (parseData.Ast == null))
				return new NavigableSymbolSet(null);

			var symbols = new List<INavigableSymbol>();

			if (parentSymbol == null)
				// Show parents
				this.AddParentNavigableSymbols(symbols, parseData.Snapshot, snapshotOffset, parseData.Ast);
			else
				// Show children
				this.AddChildNavigableSymbols(symbols, parseData.Snapshot ?? snapshotOffset.Snapshot, parseData.Ast, parentSymbol);

			// A parent list is marked partial because it shows only the path to the offset, not
			// the whole document.
			return new NavigableSymbolSet(symbols) {
				IsPartial = parentSymbol == null,
			};
		}

	}
}
