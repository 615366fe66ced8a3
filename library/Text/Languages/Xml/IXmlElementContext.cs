using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;

namespace QuaneniaSoftware.Text.Languages.Xml
{
	/// <summary>
	/// Describes an element of an XML context.
	/// </summary>
	public interface IXmlElementContext
	{
		/// <summary>
		/// Gets the element's attributes, keyed by qualified name.
		/// </summary>
		IDictionary<XmlQualifiedName, IXmlAttributeContext> Attributes { get; }

		/// <summary>
		/// Gets the range of the element's end tag, or <see langword="null"/> when it has none.
		/// </summary>
		TextSnapshotRange? EndTagSnapshotRange { get; }

		/// <summary>
		/// Gets the local name.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Gets the namespace URI.
		/// </summary>
		string Namespace { get; }

		/// <summary>
		/// Gets the namespace prefix, or <see langword="null"/> when the name has none.
		/// </summary>
		string NamespacePrefix { get; }

		/// <summary>
		/// Gets the schema element that matches the element, if any.
		/// </summary>
		XmlSchemaElement SchemaElement { get; }

		/// <summary>
		/// Gets the range of the name in the start tag.
		/// </summary>
		TextSnapshotRange StartTagNameSnapshotRange { get; }
	}
}
