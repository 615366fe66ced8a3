using System.Collections.Generic;

namespace QuaneniaSoftware.Text.Languages.Xml
{
	/// <summary>
	/// Describes the XML context at an offset: what the caret is in, the elements around it and the schema information for them.
	/// </summary>
	public interface IXmlContext
	{
		/// <summary>
		/// Gets the elements that enclose the offset, outermost first.
		/// </summary>
		IList<IXmlElementContext> ElementHierarchy { get; }

		/// <summary>
		/// Gets the range that a completion at the offset replaces.
		/// </summary>
		TextSnapshotRange? InitializationSnapshotRange { get; }

		/// <summary>
		/// Gets the namespace declarations in scope, keyed by namespace URI, giving the prefix.
		/// </summary>
		IDictionary<string, string> NamespaceDeclarations { get; }

		/// <summary>
		/// Gets the schema resolver of the language, if any.
		/// </summary>
		IXmlSchemaResolver SchemaResolver { get; }

		/// <summary>
		/// Gets the attribute the offset is in, if any.
		/// </summary>
		IXmlAttributeContext TargetAttribute { get; }

		/// <summary>
		/// Gets the element whose start tag the offset is in, if any.
		/// </summary>
		IXmlElementContext TargetElement { get; }

		/// <summary>
		/// Gets the kind of position the offset is at.
		/// </summary>
		XmlContextType Type { get; }
	}
}
