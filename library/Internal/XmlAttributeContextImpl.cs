/*
 * Builds an attribute context from a parsed name and its owning element context. The name's prefix
 * is resolved against a prefix-to-namespace map to form an XmlQualifiedName. Name and Namespace
 * read from that qualified name. The schema attribute starts unset and is assigned through an
 * internal setter.
 */
namespace QuaneniaSoftware.Internal
{
	using System;
	using System.Collections.Generic;
	using System.Xml;
	using System.Xml.Schema;

	using QuaneniaSoftware.Text;
	using QuaneniaSoftware.Text.Languages.Xml;
	using QuaneniaSoftware.Text.Parsing;

	internal class XmlAttributeContextImpl : IXmlAttributeContext
	{

		private IXmlElementContext element;
		private TextSnapshotRange nameRange;
		private string prefix;
		private XmlQualifiedName qualifiedName;
		private XmlSchemaAttribute schemaAttribute;

		public XmlAttributeContextImpl(ElementName attributeAstNode, IXmlElementContext elementContext, Dictionary<string, string> namespaceDeclarations) 
		{
			// All three arguments are required, and a null one throws before any property is
			// assigned.
			if (attributeAstNode == null)
				throw new ArgumentNullException("attributeAstNode");
			if (elementContext == null)
				throw new ArgumentNullException("elementContext");
			if (namespaceDeclarations == null)
				throw new ArgumentNullException("namespaceDeclarations");
			Element = elementContext;
			NameSnapshotRange = attributeAstNode.GetNameRange();
			NamespacePrefix = attributeAstNode.GetNamespacePrefix();
			// A missing prefix becomes an empty string, so the length test below can treat it as
			// no prefix.
			string namespacePrefix = attributeAstNode.GetNamespacePrefix() ?? string.Empty;
			string ns;
			// For "xs:type" with xs in the dictionary, ns is xs's namespace. With no prefix, or
			// with an undeclared one, ns is null, which XmlQualifiedName stores as an empty
			// namespace.
			if ((namespacePrefix.Length == 0) || !namespaceDeclarations.TryGetValue(namespacePrefix, out ns))
				ns = null;
			QualifiedName = new XmlQualifiedName(attributeAstNode.Name, ns);
		}

		public IXmlElementContext Element {
			get {
				return element;
			}
			private set {
				element = value;
			}
		}

		
		public string Name {
			get {
				// The constructor always assigns a qualified name, so null is only returned after
				// the internal setter clears it.
				if (QualifiedName != null)
					return QualifiedName.Name;
				return null;
			}
		}

		
		public TextSnapshotRange NameSnapshotRange {
			get {
				return nameRange;
			}
			private set {
				nameRange = value;
			}
		}
		
		public string Namespace {
			get {
				if (QualifiedName != null)
					return QualifiedName.Namespace;
				return null;
			}
		}

		public string NamespacePrefix {
			get {
				return prefix;
			}
			private set {
				prefix = value;
			}
		}

		
		public XmlQualifiedName QualifiedName {
			get {
				return qualifiedName;
			}
			internal set {
				qualifiedName = value;
			}
		}

		public XmlSchemaAttribute SchemaAttribute {
			get {
				return schemaAttribute;
			}
			internal set {
				schemaAttribute = value;
			}
		}

		public override string ToString()
		{
			return "QName = \"" + Name + "\"";
		}

	}

}
