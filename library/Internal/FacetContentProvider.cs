/*
 * Builds the IntelliPrompt popup markup for one XML schema enumeration facet. It writes a bold,
 * keyword-colored localized label, then the escaped facet value, then any documentation the base
 * class extracts from the facet.
 */
using QuaneniaSoftware.Products.SyntaxEditor.Addons.Xml;
using System;
using System.Text;
using System.Xml.Schema;
using QuaneniaSoftware.Text.Languages.Xml;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.Implementation;

namespace QuaneniaSoftware.Internal
{
	internal class FacetContentProvider : ContentProviderBase
	{
		private XmlSchemaEnumerationFacet facetSchemaInfo;

		public FacetContentProvider(IHighlightingStyleRegistry reg, IXmlSchemaResolver schemaResolver, XmlSchemaEnumerationFacet facetSchemaInfo) : base(reg, schemaResolver)
		{
			// The facet is checked here because GetHtmlSnippet reads its Value without any null
			// test.
			if (facetSchemaInfo == null)
			{
				throw new ArgumentNullException("facetSchemaInfo");
			}
			this.facetSchemaInfo = facetSchemaInfo;
		}

        public override string GetHtmlSnippet()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<b><color web='" + HtmlContentProvider.GetKeywordForegroundColor(GetHighlightingStyles()).ToWebColor() + "'>");
            sb.Append(SR.GetString(SRName.IntelliPromptPopupContentFacet));
            sb.Append("</color></b><offset x='5'/>");
            // The facet value is escaped so that characters such as '<' in an enumeration value
            // show as text instead of markup.
            sb.Append(HtmlContentProvider.Escape(this.facetSchemaInfo.Value));
            sb.Append("</offset>");
            AppendDocumentation(sb, this.facetSchemaInfo);
            return sb.ToString();
        }
    }
}
