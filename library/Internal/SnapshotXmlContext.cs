/*
 * Holds the XML context found at one snapshot offset: the chain of enclosing elements, the
 * namespace declarations in scope, the targeted element or attribute, and a context kind. The
 * constructor fixes the offset and schema resolver and starts the kind at None. Every other member
 * is filled through internal setters by code in the same assembly. Equality and hashing depend
 * only on the initialization range, the resolver and the kind.
 */
namespace QuaneniaSoftware.Internal
{
	using System;
	using System.Xml.Schema;
	using System.Collections.Generic;
	using QuaneniaSoftware.Text;
	using QuaneniaSoftware.Text.Languages.Xml;

	internal class SnapshotXmlContext : IXmlContext
	{
		
		private IList<IXmlElementContext> elementHierarchy;
		private TextSnapshotRange? initializationSnapshotRange;
		private IDictionary<string, string> namespaceDeclarations;
		private IXmlSchemaResolver schemaResolver;
		private TextSnapshotOffset snapshotOffset;
		private IXmlAttributeContext targetAttribute;
		private IXmlElementContext targetElement;
		private XmlContextType type;

		public SnapshotXmlContext(TextSnapshotOffset startingOffset, IXmlSchemaResolver schemaResolver)
		{
			// A deleted starting offset is rejected before any field is set.
			if (startingOffset.IsDeleted)
				throw new ArgumentNullException("startingOffset");
			SnapshotOffset = startingOffset;
			SchemaResolver = schemaResolver;
			Type = XmlContextType.None;
		}

		public IList<IXmlElementContext> ElementHierarchy {
			get {
				return elementHierarchy;
			}
			internal set {
				elementHierarchy = value;
			}
		}

		public override bool Equals(object obj)
		{
			SnapshotXmlContext x = obj as SnapshotXmlContext;
			if (x == null)
				return false;
			// This compares nullable ranges, so two contexts with no range count as equal, but one
			// with a range and one without do not.
			if (x.InitializationSnapshotRange != InitializationSnapshotRange)
				return false;
			// Resolver instances are compared by reference, so two equal-valued resolvers still
			// count as different.
			if (x.SchemaResolver != SchemaResolver)
				return false;
			// The offset, element hierarchy, targets and namespace declarations are not compared,
			// so contexts that differ only in those count as equal.
			return x.Type == Type;
		}

		/// <summary>
		/// When no range is set, the nullable's hash is zero, so all such contexts share one hash
		/// value.
		/// </summary>
		public override int GetHashCode()
		{
			// The hash comes from the initialization range, which Equals compares.
			return InitializationSnapshotRange.GetHashCode();
		}

		public TextSnapshotRange? InitializationSnapshotRange {
			get {
				return initializationSnapshotRange;
			}
			internal set {
				initializationSnapshotRange = value;
			}
		}

		public IDictionary<string, string> NamespaceDeclarations {
			get {
				return namespaceDeclarations;
			}
			internal set {
				namespaceDeclarations = value;
			}
		}

		public IXmlSchemaResolver SchemaResolver {
			get {
				return schemaResolver;
			}
			private set {
				schemaResolver = value;
			}
		}

		
		public TextSnapshotOffset SnapshotOffset {
			get {
				return snapshotOffset;
			}
			private set {
				snapshotOffset = value;
			}
		}

		
		public IXmlAttributeContext TargetAttribute {
			get {
				return targetAttribute;
			}
			internal set {
				targetAttribute = value;
			}
		}
		public IXmlElementContext TargetElement {
			get {
				return targetElement;
			}
			internal set {
				targetElement = value;
			}
		}

		public override string ToString()
		{
			return "Type = " + Type.ToString() + "\"";
		}

		public XmlContextType Type {
			get {
				return type;
			}
			internal set {
				type = value;
			}
		}

	}

}
