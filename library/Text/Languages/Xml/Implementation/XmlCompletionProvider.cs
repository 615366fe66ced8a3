using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Schema;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Lexing;
using QuaneniaSoftware.Text.Languages.Xml;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using QuaneniaSoftware.Internal;

namespace QuaneniaSoftware.Text.Languages.Xml.Implementation
{
    /// <summary>
    /// Represents an XML language <see cref="ICompletionProvider"/>.
    /// </summary>
    public class XmlCompletionProvider : CompletionProviderBase
    {
        /// <summary>
        /// Adds an end tag <see cref="ICompletionItem"/> for the innermost unclosed element to the specified <see cref="Dictionary&lt;String, ICompletionItem&gt;"/>.
        /// </summary>
        /// <param name="completionItems">A <see cref="Dictionary&lt;String, ICompletionItem&gt;"/> collection to which the new completion item should be added.</param>
        /// <param name="context">The <see cref="IXmlContext"/> at the current selection.</param>
        /// <param name="insertPrefix">A string to insert before the completion text.</param>
        /// <param name="includeCommitCharacter"><b>true</b> to include the <c>/</c>; otherwise, <b>false</b>.</param>
        /// <returns>
        /// <b>true</b> if an unclosed element was found; otherwise, <b>false</b>.
        /// </returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem.#ctor(System.String,QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.IImageSourceProvider,QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.IContentProvider,System.String,System.String,System.Object)")]
        private static bool AddEndTagCompletionItem(Dictionary<String, ICompletionItem> completionItems, IXmlContext context, string insertPrefix, bool includeCommitCharacter) {
            bool result = false;
            if (context.ElementHierarchy != null) {
                // Walks the hierarchy from the innermost element outward, so the first element
                // without an end tag is the one closed; later unclosed ancestors are skipped by
                // the break below.
                for (int i = context.ElementHierarchy.Count - 1; i >= 0; i--) {
                    var element = context.ElementHierarchy[i];
                    if (element != null) {
                        // An element whose end tag range already has a value is closed and is
                        // passed over.
                        if (!element.EndTagSnapshotRange.HasValue) {
                            result = true;

                            // With the commit character the completion reads like "/name"; without
                            // it the text is just the start tag name, as when the user has already
                            // typed the "</" part.
                            var completion = (includeCommitCharacter ? "/" : string.Empty) + element.StartTagNameSnapshotRange.Text;

                            // See if there is already a ">" after the insert position
                            bool includeCompletionEnd = true;
                            if (context.InitializationSnapshotRange.HasValue) {
                                // Reads the character just past the initialization range so an
                                // existing ">" is not doubled when the item is inserted.
                                var reader = context.InitializationSnapshotRange.Value.Snapshot.GetReader(context.InitializationSnapshotRange.Value.EndOffset).BufferReader;
                                // A null reader means nothing can be read past the range, so the
                                // ">" is still appended.
                                includeCompletionEnd = ((reader == null) || (reader.Read() != '>'));
                            }

                            // Add an end tag autoclose item
                            completionItems[completion] = new CompletionItem(
                                text: completion,
                                imageSourceProvider: new CommonImageSourceProvider(CommonImageKind.Element),
                                contentProvider: null,
                                insertText: insertPrefix + completion + (includeCompletionEnd ? ">" : string.Empty),
                                fullDescription: null,
                                tag: null
                            );
                            // Only one end tag item is ever offered, for the innermost unclosed
                            // element.
                            break;
                        }
                    }
                }
            }
            // True tells the caller an end tag was offered, which RequestSession uses to allow '/'
            // as a typed character.
            return result;
        }

        /// <summary>
        /// Adds an <see cref="ICompletionItem"/> for each attribute to the specified <see cref="Dictionary&lt;String, ICompletionItem&gt;"/>.
        /// </summary>
        /// <param name="completionItems">A <see cref="Dictionary&lt;String, ICompletionItem&gt;"/> collection to which the new completion item should be added.</param>
        /// <param name="highlightingStyleRegistry">The <see cref="IHighlightingStyleRegistry"/> associated with the language.</param>
        /// <param name="context">The <see cref="IXmlContext"/> at the current selection.</param>
        /// <param name="includeCompletionEnd"><b>true</b> to include the <c>=""</c> end; otherwise, <b>false</b>.</param>
        private static void AddAttributeCompletionItems(Dictionary<string, ICompletionItem> completionItems, IHighlightingStyleRegistry highlightingStyleRegistry, IXmlContext context, bool includeCompletionEnd) {
            if ((context.SchemaResolver != null) && (context.TargetElement != null) && (context.TargetElement.SchemaElement != null)) {
                IEnumerable<XmlSchemaAttribute> attributes = context.SchemaResolver.GetSchemaAttributes(context.TargetElement.SchemaElement);

                string elementNamespace = context.TargetElement.SchemaElement.QualifiedName.Namespace;
                foreach (XmlSchemaAttribute attribute in attributes) {
                    // Attributes declared directly under the schema root are global and get no
                    // parent namespace, so GetPrefix can return a prefix for them; local ones
                    // inherit the element's namespace and normally stay unprefixed.
                    string prefix = attribute.Parent is XmlSchema ? null : elementNamespace;

                    string attributePrefix = GetPrefix(context, prefix, attribute.QualifiedName.Namespace);

                    // Make sure the attribute is not already defined elsewhere
                    if ((context.TargetElement.Attributes == null) || (!context.TargetElement.Attributes.ContainsKey(attribute.QualifiedName))) {
                        completionItems[attributePrefix + attribute.QualifiedName.Name] = new CompletionItem(
                            text: attributePrefix + attribute.QualifiedName.Name,
                            imageSourceProvider: new CommonImageSourceProvider(CommonImageKind.ElementAttribute),
                            contentProvider: new AttributeSchemaContentProvider(highlightingStyleRegistry, context.SchemaResolver, attribute),
                            insertText: attributePrefix + attribute.QualifiedName.Name + (includeCompletionEnd ? "=\"\"" : string.Empty),
                            fullDescription: includeCompletionEnd ? "=\"\"" : string.Empty,
                            tag: attribute
                        );
                    }
                }
            }
        }

        /// <summary>
        /// Adds an <see cref="ICompletionItem"/> for each data type value to the specified <see cref="Dictionary&lt;String, ICompletionItem&gt;"/>.
        /// </summary>
        /// <param name="completionItems">A <see cref="Dictionary&lt;String, ICompletionItem&gt;"/> collection to which the new completion item should be added.</param>
        /// <param name="highlightingStyleRegistry">The <see cref="IHighlightingStyleRegistry"/> associated with the language.</param>
        /// <param name="context">The <see cref="IXmlContext"/> at the current selection.</param>
        private static void AddAttributeValueCompletionItems(Dictionary<string, ICompletionItem> completionItems, IHighlightingStyleRegistry highlightingStyleRegistry, IXmlContext context) {
            if ((context.SchemaResolver != null) && (context.TargetAttribute != null) && (context.TargetAttribute.SchemaAttribute != null)) {
                XmlSchemaSimpleType simpleType = context.TargetAttribute.SchemaAttribute.AttributeSchemaType;
                if (simpleType != null) {
                    AddAttributeValueCompletionItems(completionItems, highlightingStyleRegistry, context, simpleType);
                }
            }
        }

        /// <summary>
        /// Adds an <see cref="ICompletionItem"/> for each data type value to the specified <see cref="Dictionary&lt;String, ICompletionItem&gt;"/>.
        /// </summary>
        /// <param name="completionItems">A <see cref="Dictionary&lt;String, ICompletionItem&gt;"/> collection to which the new completion item should be added.</param>
        /// <param name="highlightingStyleRegistry">The <see cref="IHighlightingStyleRegistry"/> associated with the language.</param>
        /// <param name="context">The <see cref="IXmlContext"/> at the current selection.</param>
        /// <param name="simpleType">The <see cref="XmlSchemaSimpleType"/> for which to add items.</param>
        private static void AddAttributeValueCompletionItems(Dictionary<string, ICompletionItem> completionItems, IHighlightingStyleRegistry highlightingStyleRegistry, IXmlContext context, XmlSchemaSimpleType simpleType) {
            // Union member types and list item types can be null, so the recursive calls depend on
            // this guard.
            if (simpleType == null) return;

            if (simpleType.TypeCode == XmlTypeCode.Boolean) {
                // Only the lowercase spellings are valid boolean literals, so only they are offered.
                foreach (string literal in new string[] {"true", "false"}) {
                    completionItems[literal] = new CompletionItem(
                        text: literal,
                        imageSourceProvider: new CommonImageSourceProvider(CommonImageKind.Enum)
                    );
                }
            }

            // Only one of restriction, union or list is handled per type; a restriction's
            // enumeration facets become values, a union recurses into every member type, and a
            // list recurses into its item type.
            XmlSchemaSimpleTypeRestriction restriction = simpleType.Content as XmlSchemaSimpleTypeRestriction;
            if (restriction != null) {
                if (restriction.Facets != null) {
                    var facets = new List<XmlSchemaFacet>();
                    // The cast assumes every object in the facet collection is an XmlSchemaFacet;
                    // any other object would throw here.
                    foreach (XmlSchemaObject facet in restriction.Facets)
                        facets.Add((XmlSchemaFacet)facet);
                    AddAttributeValueCompletionItems(completionItems, highlightingStyleRegistry, context, facets);
                }
            } else {
                XmlSchemaSimpleTypeUnion union = simpleType.Content as XmlSchemaSimpleTypeUnion;
                if ((union != null) && (union.BaseMemberTypes != null)) {
                    foreach (XmlSchemaSimpleType subType in union.BaseMemberTypes) {
                        AddAttributeValueCompletionItems(completionItems, highlightingStyleRegistry, context, subType);
                    }
                } else {
                    XmlSchemaSimpleTypeList list = simpleType.Content as XmlSchemaSimpleTypeList;
                    if ((list != null) && (list.BaseItemType != null)) {
                        AddAttributeValueCompletionItems(completionItems, highlightingStyleRegistry, context, list.BaseItemType);
                    }
                }
            }
        }

        /// <summary>
        /// Adds an <see cref="ICompletionItem"/> for a CDATA section.
        /// </summary>
        /// <param name="completionItems">A <see cref="Dictionary&lt;String, ICompletionItem&gt;"/> collection to which the new completion item should be added.</param>
        /// <param name="highlightingStyleRegistry">The <see cref="IHighlightingStyleRegistry"/> associated with the language.</param>
        /// <param name="context">The <see cref="IXmlContext"/> at the current selection.</param>
        /// <param name="insertPrefix">A string to insert before the completion text.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem.#ctor(System.String,QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.IImageSourceProvider,QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.IContentProvider,System.String,System.String)")]
        private static void AddCDataCompletionItem(Dictionary<string, ICompletionItem> completionItems, IHighlightingStyleRegistry highlightingStyleRegistry, IXmlContext context, string insertPrefix) {
            completionItems["CDATA"] = new CompletionItem(
                text: "CDATA",
                imageSourceProvider: new CommonImageSourceProvider(CommonImageKind.ElementXmlData),
                contentProvider: new CDataContentProvider(highlightingStyleRegistry, context.SchemaResolver),
                insertText: insertPrefix + "CDATA",
                fullDescription: "<![CDATA[...]]>"
            );
        }

        /// <summary>
        /// Adds an <see cref="ICompletionItem"/> for an XML comment.
        /// </summary>
        /// <param name="completionItems">A <see cref="Dictionary&lt;String, ICompletionItem&gt;"/> collection to which the new completion item should be added.</param>
        /// <param name="highlightingStyleRegistry">The <see cref="IHighlightingStyleRegistry"/> associated with the language.</param>
        /// <param name="context">The <see cref="IXmlContext"/> at the current selection.</param>
        /// <param name="insertPrefix">A string to insert before the completion text.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem.#ctor(System.String,QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.IImageSourceProvider,QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.IContentProvider,System.String,System.String)")]
        private static void AddElementCommentCompletionItem(Dictionary<string, ICompletionItem> completionItems, IHighlightingStyleRegistry highlightingStyleRegistry, IXmlContext context, string insertPrefix) {
            completionItems["!--"] = new CompletionItem(
                text: "!--",
                imageSourceProvider: new CommonImageSourceProvider(CommonImageKind.ElementXmlComment),
                contentProvider: new CommentContentProvider(highlightingStyleRegistry, context.SchemaResolver),
                insertText: insertPrefix + "!--",
                fullDescription: "<!-- ... -->"
            );
        }

        /// <summary>
        /// Adds <see cref="CompletionItem"/> for each facet to the specified <see cref="Dictionary&lt;String, ICompletionItem&gt;"/>.
        /// </summary>
        /// <param name="completionItems">A <see cref="Dictionary&lt;String, ICompletionItem&gt;"/> collection to which the new completion item should be added.</param>
        /// <param name="highlightingStyleRegistry">The <see cref="IHighlightingStyleRegistry"/> associated with the language.</param>
        /// <param name="context">The <see cref="IXmlContext"/> at the current selection.</param>
        /// <param name="facets">The <see cref="IEnumerable&lt;XmlSchemaFacet&gt;"/> that define the completions.</param>
        private static void AddAttributeValueCompletionItems(Dictionary<string, ICompletionItem> completionItems, IHighlightingStyleRegistry highlightingStyleRegistry, IXmlContext context, IEnumerable<XmlSchemaFacet> facets) {
            foreach (XmlSchemaFacet baseFacet in facets) {
                XmlSchemaEnumerationFacet facet = baseFacet as XmlSchemaEnumerationFacet;
                if (facet != null) {
                    // Only enumeration facets yield items; other facets such as length or pattern
                    // are ignored.
                    completionItems[facet.Value] = new CompletionItem(
                        text: facet.Value,
                        imageSourceProvider: new CommonImageSourceProvider(CommonImageKind.Enum),
                        contentProvider: new FacetContentProvider(highlightingStyleRegistry, context.SchemaResolver, facet),
                        insertText: facet.Value,
                        fullDescription: null,
                        tag: facet
                    );
                }
            }
        }

        /// <summary>
        /// Adds <see cref="CompletionItem"/> for child elements to the specified <see cref="Dictionary&lt;String, ICompletionItem&gt;"/>.
        /// </summary>
        /// <param name="completionItems">A <see cref="Dictionary&lt;String, ICompletionItem&gt;"/> collection to which the new completion item should be added.</param>
        /// <param name="highlightingStyleRegistry">The <see cref="IHighlightingStyleRegistry"/> associated with the language.</param>
        /// <param name="context">The <see cref="IXmlContext"/> at the current selection.</param>
        /// <param name="insertPrefix">A string to insert before the completion text.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem.#ctor(System.String,QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.IImageSourceProvider,QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.IContentProvider,System.String,System.String)")]
        private static void AddChildElementCompletionItems(Dictionary<string, ICompletionItem> completionItems, IHighlightingStyleRegistry highlightingStyleRegistry, IXmlContext context, string insertPrefix) {
            // Add comment and CDATA completions
            bool hasElements = (context.ElementHierarchy != null) && (context.ElementHierarchy.Count > 0);
            // The comment item is added in every element context, even with an empty hierarchy or
            // no schema resolver.
            AddElementCommentCompletionItem(completionItems, highlightingStyleRegistry, context, insertPrefix);
            if (hasElements) {
                var element = context.ElementHierarchy[context.ElementHierarchy.Count - 1];
                var schemaElement = element != null ? element.SchemaElement : null;
                // An element without schema information is treated as mixed content, so CDATA is
                // still offered.
                var contentType = schemaElement != null ? XmlSchemaResolver.GetSchemaElementContentType(schemaElement) : XmlSchemaContentType.Mixed;
                // CDATA is offered only where text is allowed, that is text-only or mixed content.
                if ((contentType == XmlSchemaContentType.TextOnly) || (contentType == XmlSchemaContentType.Mixed)) {
                    AddCDataCompletionItem(completionItems, highlightingStyleRegistry, context, insertPrefix);
                }
            }

            // Add child elements
            if (context.SchemaResolver != null) {
                IEnumerable<XmlSchemaElement> elements = null;

                if (hasElements) {
                    // Uses the nearest ancestor that has schema information, so an unknown
                    // innermost element still gets its known parent's children.
                    for (int i = context.ElementHierarchy.Count - 1; i >= 0; i--) {
                        var element = context.ElementHierarchy[i];
                        if ((element != null) && (element.SchemaElement != null)) {
                            elements = context.SchemaResolver.GetChildSchemaElements(element.SchemaElement);
                            break;
                        }
                    }
                }

                // At the root, or when no ancestor maps to the schema, the global elements are
                // offered instead.
                if (elements == null) {
                    elements = context.SchemaResolver.GetGlobalSchemaElements();
                }

                if (elements != null) {
                    var currentNamespace = GetCurrentElementNamespace(context);
                    foreach (XmlSchemaElement element in elements) {
                        if (element != null) {
                            string elementPrefix = GetPrefix(context, null, element.QualifiedName.Namespace);
                            string description = string.Empty;
                            // An element from a namespace with no declared prefix that differs
                            // from the current one gets an xmlns attribute in its inserted text,
                            // so the inserted element lands in the right namespace.
                            if ((elementPrefix == null) && (!string.IsNullOrEmpty(element.QualifiedName.Namespace)) && (element.QualifiedName.Namespace != currentNamespace)) {
                                description = " (xmlns=\"" + element.QualifiedName.Namespace + "\")";
                            }

                            completionItems[elementPrefix + element.QualifiedName.Name] = new CompletionItem(
                                text: elementPrefix + element.QualifiedName.Name,
                                imageSourceProvider: new CommonImageSourceProvider(CommonImageKind.Element),
                                contentProvider: new ElementSchemaContentProvider(highlightingStyleRegistry, context.SchemaResolver, element),
                                insertText: insertPrefix + elementPrefix + element.QualifiedName.Name + description,
                                fullDescription: null,
                                tag: element
                            );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the namespace of the element at the current context.
        /// </summary>
        /// <param name="context">The <see cref="IXmlContext"/> at the current selection.</param>
        /// <returns>The namespace of the element at the current context.</returns>
        private static string GetCurrentElementNamespace(IXmlContext context) {
            var result = context.SchemaResolver != null ? context.SchemaResolver.DefaultNamespace : null;
            // The innermost element's own namespace overrides the resolver's default, but only
            // when it is non-empty.
            if ((context.ElementHierarchy != null) && (context.ElementHierarchy.Count > 0) && (!string.IsNullOrEmpty(context.ElementHierarchy[context.ElementHierarchy.Count - 1].Namespace))) {
                result = context.ElementHierarchy[context.ElementHierarchy.Count - 1].Namespace;
            }
            return result;
        }

        /// <summary>
        /// Gets the XML namespace prefix identified by the specified <see cref="String"/>.
        /// </summary>
        /// <param name="context">The <see cref="IXmlContext"/> at the current selection.</param>
        /// <param name="parentNamespaceName">The name of the parent namespace.</param>
        /// <param name="namespaceName">The value of the namespace.</param>
        /// <returns>The XML namespace prefix identified by the specified <see cref="String"/>.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1820:TestForEmptyStringsUsingStringLength")]
        private static string GetPrefix(IXmlContext context, string parentNamespaceName, string namespaceName) {
            // No prefix is needed when the namespace matches the parent's; two nulls also compare
            // equal here.
            if ((string.Compare(parentNamespaceName, namespaceName, StringComparison.Ordinal) == 0) || (context.NamespaceDeclarations == null)) return null;
            string prefix;
            if (!context.NamespaceDeclarations.TryGetValue(namespaceName, out prefix)) return null;
            // An empty prefix marks the namespace as the default one and is returned as empty, not
            // null, so callers can tell it from an undeclared namespace.
            if (prefix == string.Empty) return string.Empty;
            if (string.IsNullOrEmpty(prefix)) return null;
            // A declared prefix such as "xs" becomes "xs:", ready to be joined to the local name.
            return prefix + ":";
        }

        #region CreateContext

        /// <summary>
        /// Creates a new <see cref="IXmlContext"/> object.
        /// </summary>
        /// <param name="view">The target <see cref="IEditorView"/>.</param>
        /// <returns>A new <see cref="IXmlContext"/> object.</returns>
        protected virtual IXmlContext CreateContext(IEditorView view) {
            if (view == null) throw new ArgumentNullException("view");
            // The context is built at the end of the selection, which is the caret side.
            return new XmlContextFactory().CreateContext(view.Selection.EndSnapshotOffset);
        }

        #endregion

        #region RequestSession

        /// <summary>
        /// Requests a session for the specified <see cref="IEditorView"/>.
        /// </summary>
        /// <param name="view">The <see cref="IEditorView"/> that is associated with the session.</param>
        /// <param name="canCommitWithoutPopup"><b>true</b> if a session is allowed to commit without an <see cref="ICompletionList"/> being open; otherwise, <b>false</b>.</param>
        /// <returns>
        /// <b>true</b> if a completion session is opened; otherwise, <b>false</b>.
        /// </returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public override bool RequestSession(IEditorView view, bool canCommitWithoutPopup) {
            if (view == null) return false;

            // Get the context
            IXmlContext context = CreateContext(view);
            if (context == null) return false;

            // Create the session
            var session = new XmlCompletionSession();
            session.CanCommitWithoutPopup = canCommitWithoutPopup;
            session.Context = context;
            session.MatchOptions = CompletionMatchOptions.MatchCasingPartially;
            // These characters can occur in comment, CDATA, prefixed and dotted names, so typing
            // them keeps the session open rather than ending it.
            session.AllowedCharacters.Add('!');
            session.AllowedCharacters.Add('[');
            session.AllowedCharacters.Add('-');
            session.AllowedCharacters.Add(':');
            session.AllowedCharacters.Add('.');

            // Add contextual completions to the completion items
            var completionItems = new Dictionary<String, ICompletionItem>();
            var highlightingStyleRegistry = view.HighlightingStyleRegistry;
            switch (context.Type) {
                case XmlContextType.InsideElement:
                case XmlContextType.InvalidOpenElement:

                    // Allow mixed content completions
                    if ((context.Type == XmlContextType.InsideElement) && (context.ElementHierarchy != null) && (context.ElementHierarchy.Count > 0) && (context.SchemaResolver != null)) {
                        var xmlElement = context.ElementHierarchy[context.ElementHierarchy.Count - 1];
                        if (xmlElement.SchemaElement != null) {
                            var contentFacets = XmlSchemaResolver.GetSchemaElementContentFacets(xmlElement.SchemaElement);
                            if (contentFacets != null) {
                                if (contentFacets.Any()) {
                                    AddAttributeValueCompletionItems(completionItems, highlightingStyleRegistry, context, contentFacets);
                                    break;
                                }
                            }
                        }
                    }

                    string insertPrefix = string.Empty;
                    // Directly inside content the "<" has not been typed yet, so items insert it
                    // themselves and typing '<' must not end the session; in an invalid open
                    // element it is already in the text.
                    if (context.Type == XmlContextType.InsideElement) {
                        insertPrefix = "<";
                        session.AllowedCharacters.Add('<');
                    }

                    // Add end tag completions
                    if (AddEndTagCompletionItem(completionItems, context, insertPrefix, true)) {
                        // '/' is allowed only when an end tag item exists, so "</name" can be
                        // typed into the list.
                        session.AllowedCharacters.Add('/');
                    }

                    // Add child element completions
                    AddChildElementCompletionItems(completionItems, highlightingStyleRegistry, context, insertPrefix);

                    break;

                case XmlContextType.InvalidCloseElement:

                    // Add end tag completions
                    AddEndTagCompletionItem(completionItems, context, string.Empty, false);

                    break;

                case XmlContextType.InsideAttribute:

                    // Test for attribute completions
                    bool includeCompletionEnd = true;
                    var token = view.GetReader().Token;
                    if (token != null) {
                        var tokenId = token.Id;
                        // These token ids mark a position where the "=" value part already
                        // follows, so only the bare attribute name is inserted.
                        if ((tokenId == XmlTokenId.AttributeName) || (tokenId == XmlTokenId.AttributeValueStart)) {
                            includeCompletionEnd = false;
                        }
                    }
                    AddAttributeCompletionItems(completionItems, highlightingStyleRegistry, context, includeCompletionEnd);
                    break;

                case XmlContextType.InsideAttributeValue:
                    AddAttributeValueCompletionItems(completionItems, highlightingStyleRegistry, context);
                    break;
            }

            // Build a session
            using (session.Items.CreateBatch()) {
                // Null entries in the dictionary are dropped before the items are added.
                session.Items.AddRange(completionItems.Values.Where(i => i != null));
            }

            // A derived provider can veto the session; no items also means no session and a false
            // result.
            if (OnSessionOpening(session)) {
                if (session.Items.Count > 0) {
                    view.Scroller.ScrollToCaret();
                    if (context.InitializationSnapshotRange != null) {
                        session.Open(view, context.InitializationSnapshotRange.Value.TextRange);

                        // In an invalid close element with a single match the end tag is inserted
                        // at once without waiting for the user.
                        if ((context.Type == XmlContextType.InvalidCloseElement) && (session.Items.Count == 1)) {
                            session.Commit();
                        }
                    } else {
                        session.Open(view);
                    }
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region OnSessionOpening

        /// <summary>
        /// Called before a completion session is opened.
        /// </summary>
        /// <param name="session">A new <see cref="ICompletionSession"/>.</param>
        /// <returns>
        /// <b>true</b> to open completion session; otherwise, <b>false</b>.
        /// </returns>
        protected virtual bool OnSessionOpening(ICompletionSession session) {
            if (session == null) throw new ArgumentNullException("session");
            session.SortItems();
            return true;
        }

        #endregion

    }
}
