using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;

namespace QuaneniaSoftware.Text.Languages.Xml
{
	/// <summary>
	/// Provides the schemas related to XML documents.
	/// </summary>
	public interface IXmlSchemaResolver
	{
		/// <summary>
		/// Gets the default namespace.
		/// </summary>
		string DefaultNamespace { get; }

		/// <summary>
		/// Gets the namespace prefixes that documents are taken to declare, and their namespaces.
		/// </summary>
		IDictionary<string, string> DefaultNamespacePrefixMappings { get; }

		/// <summary>
		/// Gets the compiled schemas.
		/// </summary>
		XmlSchemaSet SchemaSet { get; }

		/// <summary>
		/// Returns the child of <paramref name="parentElement"/> that has the name.
		/// </summary>
		/// <param name="parentElement">The parent <see cref="XmlSchemaElement"/>.</param>
		/// <param name="name">A (possibly) qualified name of the child XML element.</param>
		/// <returns>An <see cref="XmlSchemaElement"/>, or <see langword="null"/> if no match was found.</returns>
		XmlSchemaElement GetChildSchemaElement(XmlSchemaElement parentElement, XmlQualifiedName name);

		/// <summary>
		/// Lists the elements that may be children of <paramref name="parentElement"/>.
		/// </summary>
		/// <param name="parentElement">The parent <see cref="XmlSchemaElement"/>.</param>
		/// <returns>The collection of child <see cref="XmlSchemaElement"/>s.</returns>
		IEnumerable<XmlSchemaElement> GetChildSchemaElements(XmlSchemaElement parentElement);

		/// <summary>
		/// Returns the documentation text of a schema item.
		/// </summary>
		/// <param name="source">The schema item.</param>
		/// <returns>The documentation.</returns>
		string GetDocumentation(XmlSchemaAnnotated source);

		/// <summary>
		/// Returns the global element that has the name.
		/// </summary>
		/// <param name="name">The qualified name of the global XML element.</param>
		/// <returns>An <see cref="XmlSchemaElement"/>, or <see langword="null"/> if no match was found.</returns>
		XmlSchemaElement GetGlobalSchemaElement(XmlQualifiedName name);

		/// <summary>
		/// Lists the global elements.
		/// </summary>
		/// <returns>The collection of global <see cref="XmlSchemaElement"/>s.</returns>
		IEnumerable<XmlSchemaElement> GetGlobalSchemaElements();

		/// <summary>
		/// Lists the attributes of an element.
		/// </summary>
		/// <param name="parentElement">The <see cref="XmlSchemaElement"/> to get attributes for.</param>
		/// <returns>The collection of <see cref="XmlSchemaAttribute"/>s.</returns>
		IEnumerable<XmlSchemaAttribute> GetSchemaAttributes(XmlSchemaElement parentElement);

		/// <summary>
		/// Returns the attribute that a reference points to, or the attribute itself.
		/// </summary>
		/// <param name="attribute">The attribute to resolve.</param>
		/// <returns>The <see cref="XmlSchemaAttribute"/>.</returns>
		XmlSchemaAttribute ResolveSchemaAttribute(XmlSchemaAttribute attribute);
	}
}
