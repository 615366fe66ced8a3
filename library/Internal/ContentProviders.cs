/*
 * Builds the HTML snippets that describe XML attributes, elements, namespace prefixes, comments
 * and CDATA sections for IntelliPrompt popups. Each concrete provider overrides GetHtmlSnippet.
 * The shared GetContent in ContentProviderBase calls GetHtmlSnippet and, when the result is
 * non-empty, wraps it in an HtmlContentProvider that carries the background color hint. Text
 * colors come from the style registry given to the base constructor. Schema documentation is
 * appended through the schema resolver when there is one. Each snippet joins looked-up markup
 * fragments, localized labels, web color strings and escaped names.
 */
namespace QuaneniaSoftware.Internal {
    #region Imports

    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Text;
    using System.Xml.Schema;
    using QuaneniaSoftware.Products.SyntaxEditor.Addons.Xml;
    using QuaneniaSoftware.Text.Languages.Xml;
    using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting;
    using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt;
    using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.Implementation;
    using QuaneniaSoftware.UI.WinForms.Drawing;

    #endregion

    /// <summary>
    /// Represents a content provider that describes the target attribute of an XML context.
    /// </summary>
    internal class TargetContentProvider : ContentProviderBase
    {
        /// <summary>
        /// Set by the constructor and read without a null check in GetHtmlSnippet.
        /// </summary>
        private IXmlContext context;

        /// <summary>
        /// The context must not be null, because its SchemaResolver is read in the base constructor
        /// call before this body runs.
        /// </summary>
        public TargetContentProvider(IHighlightingStyleRegistry styleRegistry, IXmlContext context) : base(styleRegistry, context.SchemaResolver) {
            this.context = context;
        }

        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId="QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider.Escape(System.String)")]
        public override string GetHtmlSnippet() {
            // Without a target attribute there is nothing to describe, and the null result makes
            // GetContent return null.
            if ((context.TargetAttribute == null)) {
                return null;
            }
            StringBuilder builder = new StringBuilder();
            // The first line of the snippet is the localized attribute label in the keyword color,
            // followed by the escaped attribute name.
            builder.Append(StringLookup.SrK(1234) + HtmlContentProvider.GetKeywordForegroundColor(this.GetHighlightingStyles()).ToWebColor() + StringLookup.SrK(1278)
                + SR.GetString(SRName.IntelliPromptPopupContentAttribute) + StringLookup.SrK(1288) + HtmlContentProvider.Escape(context.TargetAttribute.Name) + StringLookup.SrK(1314));
            // The namespace line shows the attribute's own namespace when it has one. Otherwise it
            // falls back to the parent element's namespace, and it is left out when neither has
            // one.
            if (!String.IsNullOrEmpty(context.TargetAttribute.Namespace)) {
                // Without a prefix, only the namespace is shown.
                if (String.IsNullOrEmpty(context.TargetAttribute.NamespacePrefix)) {
                    builder.Append(StringLookup.SrK(1326) + HtmlContentProvider.GetNeutralForegroundColor(this.GetHighlightingStyles()).ToWebColor() + StringLookup.SrK(1278)
                        + SR.GetString(SRName.IntelliPromptPopupContentNamespace) + StringLookup.SrK(1228) + HtmlContentProvider.Escape(context.TargetAttribute.Namespace) + StringLookup.SrK(1408));
                }
                else {
                    // With a prefix, the escaped prefix comes first, then the escaped namespace
                    // between two further fragments.
                    builder.Append(StringLookup.SrK(1326) + HtmlContentProvider.GetNeutralForegroundColor(this.GetHighlightingStyles()).ToWebColor() + StringLookup.SrK(1278)
                        + SR.GetString(SRName.IntelliPromptPopupContentNamespace) + StringLookup.SrK(1228) + HtmlContentProvider.Escape(context.TargetAttribute.NamespacePrefix)
                        + StringLookup.SrK(1380) + HtmlContentProvider.Escape(context.TargetAttribute.Namespace) + StringLookup.SrK(1388));
                }
            }
            else if (((context.TargetElement != null)
                        && (! String.IsNullOrEmpty(context.TargetElement.Namespace)))) {
                // This runs only when the attribute has no namespace. For example, an unprefixed
                // attribute on an element in a namespace shows the element's namespace here.
                builder.Append(StringLookup.SrK(1326) + HtmlContentProvider.GetNeutralForegroundColor(this.GetHighlightingStyles()).ToWebColor() + StringLookup.SrK(1278)
                    + SR.GetString(SRName.IntelliPromptPopupContentNamespace) + StringLookup.SrK(1228) + HtmlContentProvider.Escape(context.TargetElement.Namespace) + StringLookup.SrK(1408));
            }
            // Documentation is appended only when the attribute was matched to a schema attribute.
            if ((context.TargetAttribute.SchemaAttribute != null)) {
                this.AppendDocumentation(builder, context.TargetAttribute.SchemaAttribute);
            }
            // The parent element line is appended for every target element, whichever namespace
            // branch ran above.
            if ((context.TargetElement != null)) {
                string prefixHtml;
                // An empty prefix string lets the element name appear on its own without extra
                // markup.
                if (String.IsNullOrEmpty(context.TargetElement.NamespacePrefix)) {
                    prefixHtml = String.Empty;
                }
                else {
                    // The prefix is escaped together with a fixed fragment and shown in the
                    // neutral color, ahead of the name.
                    prefixHtml = StringLookup.SrK(1234) + HtmlContentProvider.GetNeutralForegroundColor(this.GetHighlightingStyles()).ToWebColor() + StringLookup.SrK(1278)
                        + HtmlContentProvider.Escape(context.TargetElement.NamespacePrefix + StringLookup.SrK(754)) + StringLookup.SrK(1408);
                }
                // The element name uses the XML name color from ResolveXmlNameColor, not the
                // keyword or neutral color.
                builder.Append(StringLookup.SrK(1426) + SR.GetString(SRName.IntelliPromptPopupContentParentElement) + StringLookup.SrK(1228) + prefixHtml
                    + StringLookup.SrK(1234) + ContentProviderBase.ResolveXmlNameColor(this.GetHighlightingStyles()).ToWebColor() + StringLookup.SrK(1278)
                    + HtmlContentProvider.Escape(context.TargetElement.Name) + StringLookup.SrK(1408));
            }
            // The result is never empty at this point, because the attribute line was always
            // appended.
            return builder.ToString();
        }
    }

    /// <summary>
    /// Represents a content provider that describes an XML CDATA section.
    /// </summary>
    internal class CDataContentProvider : ContentProviderBase {
        
        public CDataContentProvider(IHighlightingStyleRegistry styleRegistry, IXmlSchemaResolver schemaResolver) : base(styleRegistry, schemaResolver) {
        }

        public override string GetHtmlSnippet() {
            // This fixed label in the comment color uses neither the schema resolver nor any
            // document data.
            return StringLookup.SrK(1450) + HtmlContentProvider.GetCommentForegroundColor(this.GetHighlightingStyles()).ToWebColor() + StringLookup.SrK(1278) + SR.GetString(SRName.IntelliPromptPopupContentCDataSection) + StringLookup.SrK(1408);
        }
    }

    /// <summary>
    /// Represents a content provider that describes an XML comment.
    /// </summary>
    internal class CommentContentProvider : ContentProviderBase {
	
        public CommentContentProvider(IHighlightingStyleRegistry styleRegistry, IXmlSchemaResolver schemaResolver) : base(styleRegistry, schemaResolver) {
        }

        public override string GetHtmlSnippet() {
            // Like the CDATA provider, this builds one fixed label in the comment color and does
            // not use the schema resolver.
            return StringLookup.SrK(1556) + HtmlContentProvider.GetCommentForegroundColor(this.GetHighlightingStyles()).ToWebColor() + StringLookup.SrK(1278) + SR.GetString(SRName.IntelliPromptPopupContentComment) + StringLookup.SrK(1408);
        }
    }

    /// <summary>
    /// Represents a base class that provides HTML content for XML features.
    /// </summary>
    internal abstract class ContentProviderBase : IContentProvider
	{

        /// <summary>
        /// This is null until SetBackgroundColorHint is called, and GetContent copies it onto each
        /// container it creates.
        /// </summary>
        private Nullable<Color> backgroundColorHint;
        private IHighlightingStyleRegistry styleRegistry;
        private IXmlSchemaResolver schemaResolver;

        public abstract string GetHtmlSnippet();

        /// <summary>
        /// Initializes a new instance of the <see cref="ContentProviderBase"/> class.
        /// </summary>
        /// <param name="styleRegistry">The <see cref="IHighlightingStyleRegistry"/> to use.</param>
        /// <param name="schemaResolver">The <see cref="IXmlSchemaResolver"/> to use.</param>
        protected ContentProviderBase(IHighlightingStyleRegistry styleRegistry, IXmlSchemaResolver schemaResolver) {
            // Both setters are private, so the registry and resolver stay fixed for the life of
            // the provider.
            this.SetHighlightingStyles(styleRegistry);
            this.SetSchemaResolver(schemaResolver);
        }

		/// <summary>
		/// Returns the color for XML names when displayed in HTML.
		/// </summary>
		/// <param name="styleRegistry">The <see cref="QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting.IHighlightingStyleRegistry" /> from which to resolve the color.</param>
		/// <returns>A <see cref="UIColor" />.</returns>
		public static UIColor ResolveXmlNameColor(IHighlightingStyleRegistry styleRegistry) {
			// A new classification type provider is created on each call to obtain the XmlName
			// type. The fixed ARGB color (255, 128, 0, 0) is passed as the third argument.
			return HtmlContentProvider.ResolveForegroundColor(styleRegistry, new QuaneniaSoftware.Text.Languages.Xml.Implementation.XmlClassificationTypeProvider().XmlName, Color.FromArgb(255, 128, 0, 0));
		}

		protected void AppendDocumentation(StringBuilder stringBuilder, XmlSchemaAnnotated schemaAnnotated)
		{
			// When no resolver was supplied, no documentation is appended, and the snippet still
			// has its other lines.
			if ((this.GetSchemaResolver() != null))
			{
				string documentation = this.GetSchemaResolver().GetDocumentation(schemaAnnotated);
				// A null or empty documentation string appends nothing, so no empty documentation
				// block is produced.
				if (!String.IsNullOrEmpty(documentation))
				{
					// The opening fragment and the comment color come first, then the escaped text
					// and the closing fragment. All three appends must stay in this order.
					stringBuilder.Append(StringLookup.SrK(1652) + HtmlContentProvider.GetCommentForegroundColor(this.GetHighlightingStyles()).ToWebColor() + StringLookup.SrK(1278));
					stringBuilder.Append(HtmlContentProvider.Escape(documentation));
					stringBuilder.Append(StringLookup.SrK(1408));
				}
			}
		}

        /// <summary>
        /// Gets the background color hint for the content.
        /// </summary>
        public Nullable<Color> GetBackgroundColorHint() {
          return this.backgroundColorHint;
        }

        /// <summary>
        /// Sets the background color hint for the content.
        /// </summary>
        public void SetBackgroundColorHint(Nullable<Color> value) {
          this.backgroundColorHint = value;
        }
	
        /// <summary>
        /// Returns content data relevant to the context.
        /// </summary>
        /// <returns>An object that corresponds to the data type stored by this <see cref="HtmlContentProvider"/> implementation.</returns>
        public object GetContent() {
			// This calls the subclass override, so each provider type builds its own snippet here.
			string htmlSnippet = this.GetHtmlSnippet();
			// A null or empty snippet gives null instead of an empty container. For example,
			// TargetContentProvider returns null when there is no target attribute.
			if (!String.IsNullOrEmpty(htmlSnippet)) {
				// Create an HTML snippet container instance
				HtmlContentProvider htmlSnippetContainer = new HtmlContentProvider(htmlSnippet);
				// The hint is read when GetContent runs, so it must be set before this call to
				// affect the returned content.
				htmlSnippetContainer.BackgroundColorHint = this.GetBackgroundColorHint();
                return htmlSnippetContainer.GetContent();
            }
			return null;
        }

        /// <summary>
        /// Gets the associated <see cref="QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting.IHighlightingStyleRegistry"/>.
        /// </summary>
        /// <value>The associated <see cref="QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting.IHighlightingStyleRegistry"/>.</value>
        public IHighlightingStyleRegistry GetHighlightingStyles() {
          return this.styleRegistry;
        }
        
        private void SetHighlightingStyles(IHighlightingStyleRegistry value) {
          this.styleRegistry = value;
        }
        
        public IXmlSchemaResolver GetSchemaResolver() {
          return this.schemaResolver;
        }
        
        private void SetSchemaResolver(IXmlSchemaResolver value) {
            this.schemaResolver = value;
        }
    }

    /// <summary>
    /// Represents a content provider that provides content for a XML namespace.
    /// </summary>
    internal class NamespaceContentProvider : ContentProviderBase {

        /// <summary>
        /// This holds the namespace name from the constructor's last argument and is escaped into
        /// the snippet.
        /// </summary>
        private String namespaceName;
        /// <summary>
        /// This holds the prefix from the constructor's third argument and is shown first in the
        /// snippet.
        /// </summary>
        private String prefix;
	
        /// <summary>
        /// The prefix comes before the name in the parameter list, and each is stored in its
        /// matching field.
        /// </summary>
        public NamespaceContentProvider(IHighlightingStyleRegistry styleRegistry, IXmlSchemaResolver schemaResolver, String prefix, String name) : base(styleRegistry, schemaResolver) {
			this.prefix = prefix;
			this.namespaceName = name;
        }

        public override string GetHtmlSnippet() {
            // The snippet is a single line: the prefix label in the keyword color, the escaped
            // prefix, then a fragment that opens the neutral-colored namespace label and the
            // escaped namespace name.
            return StringLookup.SrK(1234) + HtmlContentProvider.GetKeywordForegroundColor(this.GetHighlightingStyles()).ToWebColor() + StringLookup.SrK(1278)
                + SR.GetString(SRName.IntelliPromptPopupContentNamespacePrefix) + StringLookup.SrK(1288) + HtmlContentProvider.Escape(this.prefix) + StringLookup.SrK(1708)
                + HtmlContentProvider.GetNeutralForegroundColor(this.GetHighlightingStyles()).ToWebColor() + StringLookup.SrK(1278)
                + SR.GetString(SRName.IntelliPromptPopupContentNamespace) + StringLookup.SrK(1228) + HtmlContentProvider.Escape(this.namespaceName) + StringLookup.SrK(1408);
        }
    }

    /// <summary>
    /// Represents a content provider that provides content for an XML attribute.
    /// </summary>
    internal class AttributeSchemaContentProvider : ContentProviderBase {

        private System.Xml.Schema.XmlSchemaAttribute attribute;
	
        public AttributeSchemaContentProvider(IHighlightingStyleRegistry styleRegistry, IXmlSchemaResolver schemaResolver, System.Xml.Schema.XmlSchemaAttribute attribute) : base(styleRegistry, schemaResolver) {
			// Rejecting null here lets GetHtmlSnippet use the attribute without a check. The
			// parameter name passed to the exception comes from the lookup table.
			if ((attribute == null)) {
                throw new System.ArgumentNullException(StringLookup.SrK(1770));
			}
			this.attribute = attribute;
        }

        public override string GetHtmlSnippet() {
			StringBuilder builder = new StringBuilder();
			// The label and name come from the attribute's QualifiedName, not from any document
			// text.
			builder.Append(StringLookup.SrK(1234) + HtmlContentProvider.GetKeywordForegroundColor(this.GetHighlightingStyles()).ToWebColor() + StringLookup.SrK(1278)
				+ SR.GetString(SRName.IntelliPromptPopupContentAttribute) + StringLookup.SrK(1288) + HtmlContentProvider.Escape(this.attribute.QualifiedName.Name) + StringLookup.SrK(1314));
			if ((this.attribute.AttributeSchemaType != null)) {
                // The namespace line shows the attribute's own namespace. It is skipped when the
                // attribute's type is unresolved or the attribute has no namespace.
                if ((! String.IsNullOrEmpty(this.attribute.QualifiedName.Namespace))) {
					builder.Append(StringLookup.SrK(1326) + HtmlContentProvider.GetNeutralForegroundColor(this.GetHighlightingStyles()).ToWebColor() + StringLookup.SrK(1278)
						+ SR.GetString(SRName.IntelliPromptPopupContentNamespace) + StringLookup.SrK(1228) + HtmlContentProvider.Escape(this.attribute.QualifiedName.Namespace) + StringLookup.SrK(1408));
				}
			}
			// Documentation is requested for every attribute. Whether it appears depends only on
			// the resolver and the text it returns.
			this.AppendDocumentation(builder, this.attribute);
			return builder.ToString();
        }
    }

    /// <summary>
    /// Represents a content provider that provides content for an XML element.
    /// </summary>
    internal class ElementSchemaContentProvider : ContentProviderBase {

        private System.Xml.Schema.XmlSchemaElement element;
	
        public ElementSchemaContentProvider(IHighlightingStyleRegistry styleRegistry, IXmlSchemaResolver schemaResolver, System.Xml.Schema.XmlSchemaElement element) : base(styleRegistry, schemaResolver) {
			// Rejecting null here lets GetHtmlSnippet use the element without a check.
			if ((element == null)) {
                throw new System.ArgumentNullException(StringLookup.SrK(1792));
			}
			this.element = element;
        }

        public override string GetHtmlSnippet() {
            StringBuilder builder = new StringBuilder();
            builder.Append(StringLookup.SrK(1234) + HtmlContentProvider.GetKeywordForegroundColor(this.GetHighlightingStyles()).ToWebColor() + StringLookup.SrK(1278)
                + SR.GetString(SRName.IntelliPromptPopupContentElement) + StringLookup.SrK(1288) + HtmlContentProvider.Escape(this.element.QualifiedName.Name) + StringLookup.SrK(1314));
            // Unlike the attribute provider, the namespace line here depends only on the
            // namespace, whether or not the element's type was resolved.
            if ((! String.IsNullOrEmpty(this.element.QualifiedName.Namespace))) {
                builder.Append(StringLookup.SrK(1326) + HtmlContentProvider.GetNeutralForegroundColor(this.GetHighlightingStyles()).ToWebColor() + StringLookup.SrK(1278)
                    + SR.GetString(SRName.IntelliPromptPopupContentNamespace) + StringLookup.SrK(1228) + HtmlContentProvider.Escape(this.element.QualifiedName.Namespace) + StringLookup.SrK(1408));
            }
			// Documentation comes last, after the name and any namespace line.
			this.AppendDocumentation(builder, this.element);
			return builder.ToString();
        }
    }
}
