using System.Xml.Schema;

namespace QuaneniaSoftware.Text.Languages.Xml
{
	/// <summary>
	/// Describes an attribute of an XML context.
	/// </summary>
	public interface IXmlAttributeContext
	{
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
		/// Gets the schema attribute that matches the attribute, if any.
		/// </summary>
		XmlSchemaAttribute SchemaAttribute { get; }
	}
}
