namespace QuaneniaSoftware.Internal
{
	using System;
	using System.Collections.Generic;
	using System.Xml;
	using System.Xml.Schema;
	using QuaneniaSoftware.Text;
	using QuaneniaSoftware.Text.Languages.Xml;

	/// <summary>
	/// Describes one element of an XML context, its name resolved against the namespace
	/// declarations in scope.
	/// </summary>
	internal class ElementContext : IXmlElementContext
	{
		private Dictionary<XmlQualifiedName, IXmlAttributeContext> attributes = new Dictionary<XmlQualifiedName, IXmlAttributeContext>();
		private TextSnapshotRange? endTagSnapshotRange;
		private string name;
		private string namespacePrefix;
		private XmlQualifiedName qualifiedName;
		private XmlSchemaElement schemaElement;
		private TextSnapshotRange startTagNameSnapshotRange;

		/// <summary>
		/// Initializes a new instance of the <see cref="ElementContext"/> class.
		/// </summary>
		/// <param name="elementInfo">What is known of the element.</param>
		/// <param name="namespaceDeclarations">The namespace declarations in scope, keyed by prefix; the element's own declarations are added to it.</param>
		public ElementContext(XmlElementInfo elementInfo, Dictionary<string, string> namespaceDeclarations)
		{
			if (elementInfo == null)
				throw new ArgumentNullException("elementInfo");
			if (namespaceDeclarations == null)
				throw new ArgumentNullException("namespaceDeclarations");

			foreach (KeyValuePair<string, string> declaration in elementInfo.GetNamespaceDeclarations())
				namespaceDeclarations[declaration.Key] = declaration.Value;

			startTagNameSnapshotRange = elementInfo.GetNameRange();
			endTagSnapshotRange = elementInfo.GetEndTagRange();

			// The name range is split into prefix and local name as an attribute name is.
			ElementName elementName = new ElementName();
			elementName.SetNameRange(startTagNameSnapshotRange);
			namespacePrefix = elementName.GetNamespacePrefix();
			name = elementName.Name ?? string.Empty;

			// Unlike an attribute, an unprefixed element takes the default namespace.
			string ns;
			if (!namespaceDeclarations.TryGetValue(namespacePrefix ?? string.Empty, out ns))
				ns = null;
			qualifiedName = new XmlQualifiedName(name, ns);

			foreach (ElementName attributeName in elementInfo.GetAttributes())
			{
				XmlAttributeContextImpl attribute = new XmlAttributeContextImpl(attributeName, this, namespaceDeclarations);
				if (attribute.QualifiedName != null)
					attributes[attribute.QualifiedName] = attribute;
			}
		}

		public IDictionary<XmlQualifiedName, IXmlAttributeContext> Attributes {
			get {
				return attributes;
			}
		}

		public TextSnapshotRange? EndTagSnapshotRange {
			get {
				return endTagSnapshotRange;
			}
		}

		public string Name {
			get {
				return name;
			}
		}

		public string Namespace {
			get {
				return qualifiedName.Namespace;
			}
		}

		public string NamespacePrefix {
			get {
				return namespacePrefix;
			}
		}

		public XmlQualifiedName QualifiedName {
			get {
				return qualifiedName;
			}
		}

		public XmlSchemaElement SchemaElement {
			get {
				return schemaElement;
			}
			internal set {
				schemaElement = value;
			}
		}

		public TextSnapshotRange StartTagNameSnapshotRange {
			get {
				return startTagNameSnapshotRange;
			}
		}
	}
}
