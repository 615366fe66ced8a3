/*
 * Builds the rich-text markup shown in an IntelliPrompt popup for the XML element under the caret,
 * using the shared IXmlContext. The first part is a bold, keyword-colored localized label followed
 * by the escaped element name. A namespace line comes next when a namespace is known. Schema
 * documentation follows through the base class's AppendDocumentation. The snippet ends with the
 * ancestor element path.
 */
#define CODE_ANALYSIS

using System.Diagnostics.CodeAnalysis;
using QuaneniaSoftware.Products.SyntaxEditor.Addons.Xml;
using System;
using System.Text;
using System.Xml.Schema;
using QuaneniaSoftware.Text.Languages.Xml;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.Implementation;

namespace QuaneniaSoftware.Internal
{
	internal class ElementContentProvider : ContentProviderBase
	{
		private IXmlContext context;

		public ElementContentProvider(IHighlightingStyleRegistry styleRegistry, IXmlContext context) : base(styleRegistry, context.SchemaResolver)
		{
			this.context = context;
		}

		[SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId="QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider.Escape(System.String)")]
		public override string GetHtmlSnippet()
		{
			// Without a target element there is nothing to describe, so null is returned rather
			// than an empty snippet.
			if (this.context.TargetElement == null)
			{
				return null;
			}
			StringBuilder sb = new StringBuilder();
			sb.Append("<offset/><b><color web='" + HtmlContentProvider.GetKeywordForegroundColor(GetHighlightingStyles()).ToWebColor() + "'>" + SR.GetString(SRName.IntelliPromptPopupContentElement) + "</color></b><offset x='5'/>" + HtmlContentProvider.Escape(this.context.TargetElement.Name) + "</offset>");
			// The namespace line is written only for a non-empty namespace; when a prefix also
			// exists it is shown before the namespace, so prefix "p" and namespace "urn:a" render
			// as "p:urn:a".
			if (!string.IsNullOrEmpty(this.context.TargetElement.Namespace))
			{
				if (!string.IsNullOrEmpty(this.context.TargetElement.NamespacePrefix))
				{
					sb.Append("<br/><offset x='4'/><b><color web='" + HtmlContentProvider.GetNeutralForegroundColor(GetHighlightingStyles()).ToWebColor() + "'>" + SR.GetString(SRName.IntelliPromptPopupContentNamespace) + "</color></b><offset x='5'/>" + HtmlContentProvider.Escape(this.context.TargetElement.NamespacePrefix) + ":" + HtmlContentProvider.Escape(this.context.TargetElement.Namespace) + "</offset>");
				}
				else
				{
					sb.Append("<br/><offset x='4'/><b><color web='" + HtmlContentProvider.GetNeutralForegroundColor(GetHighlightingStyles()).ToWebColor() + "'>" + SR.GetString(SRName.IntelliPromptPopupContentNamespace) + "</color></b><offset x='5'/>" + HtmlContentProvider.Escape(this.context.TargetElement.Namespace) + "</offset>");
				}
			}
			// Documentation is added only when the element was resolved against a schema.
			if (this.context.TargetElement.SchemaElement != null)
			{
				this.AppendDocumentation(sb, this.context.TargetElement.SchemaElement);
			}
			// Ancestors are written in the order ElementHierarchy stores them, and a "/" separator
			// line goes between entries but not after the last one, so three ancestors produce two
			// separators.
			if ((this.context.ElementHierarchy != null) && (this.context.ElementHierarchy.Count > 0))
			{
				sb.Append("<offset y='4'><b>" + SR.GetString(SRName.IntelliPromptPopupContentAncestorElementHierarchy) + "</b></offset>");
				for (int i = 0; i < this.context.ElementHierarchy.Count; i++)
				{
					IXmlElementContext element = this.context.ElementHierarchy[i];
					// Each ancestor shows its prefix plus colon in the neutral color when it has
					// one, then its name in the XML name color; both are escaped so markup
					// characters in names cannot break the snippet.
					sb.Append((string.IsNullOrEmpty(element.NamespacePrefix) ? string.Empty : ("<offset x='4'/><b><color web='" + HtmlContentProvider.GetNeutralForegroundColor(GetHighlightingStyles()).ToWebColor() + "'>" + HtmlContentProvider.Escape(element.NamespacePrefix + ":") + "</color></b></offset>")) + "<offset x='4'/><b><color web='" + ResolveXmlNameColor(GetHighlightingStyles()).ToWebColor() + "'>" + HtmlContentProvider.Escape(element.Name) + "</color></b></offset>");
					if (i < this.context.ElementHierarchy.Count - 1)
					{
						sb.Append("<br/><offset x='4'/><b><color web='" + HtmlContentProvider.GetNeutralForegroundColor(GetHighlightingStyles()).ToWebColor() + "'>/</color></b></offset>");
					}
				}
			}
			return sb.ToString();
		}
	}
}
