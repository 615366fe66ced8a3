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
		/// <summary>Gets the default namespace.</summary>
		string DefaultNamespace { get; }

		/// <summary>Gets the namespace prefixes that documents are taken to declare, and their namespaces.</summary>
		IDictionary<string, string> DefaultNamespacePrefixMappings { get; }

		/// <summary>Gets the compiled schemas.</summary>
		XmlSchemaSet SchemaSet { get; }

		/// <summary>Returns the child of <paramref name="parentElement"/> that has the name.</summary>
		XmlSchemaElement GetChildSchemaElement(XmlSchemaElement parentElement, XmlQualifiedName name);

		/// <summary>Lists the elements that may be children of <paramref name="parentElement"/>.</summary>
		IEnumerable<XmlSchemaElement> GetChildSchemaElements(XmlSchemaElement parentElement);

		/// <summary>Returns the documentation text of a schema item.</summary>
		string GetDocumentation(XmlSchemaAnnotated source);

		/// <summary>Returns the global element that has the name.</summary>
		XmlSchemaElement GetGlobalSchemaElement(XmlQualifiedName name);

		/// <summary>Lists the global elements.</summary>
		IEnumerable<XmlSchemaElement> GetGlobalSchemaElements();

		/// <summary>Lists the attributes of an element.</summary>
		IEnumerable<XmlSchemaAttribute> GetSchemaAttributes(XmlSchemaElement parentElement);

		/// <summary>Returns the attribute that a reference points to, or the attribute itself.</summary>
		XmlSchemaAttribute ResolveSchemaAttribute(XmlSchemaAttribute attribute);
	}
}
