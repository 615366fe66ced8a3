using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;

namespace QuaneniaSoftware.Internal {
    /// <summary>
    /// A set of the elements that belong to a substitution group.
    /// </summary>
    internal class SubstitutionGroupSet : HashSet<XmlSchemaElement> {
        /// <summary>
        /// The head's name is kept only for identification; set membership is still decided by the
        /// element references.
        /// </summary>
        private XmlQualifiedName substitutionGroup;

        /// <summary>
        /// Initializes a new instance of the <see cref="SubstitutionGroupSet"/> class.
        /// </summary>
        /// <param name="substitutionGroup">The qualified name of the substitution group head.</param>
        public SubstitutionGroupSet(XmlQualifiedName substitutionGroup) {
            // The head's name is fixed at construction, since the setter is private.
            this.SubstitutionGroup = substitutionGroup;
        }

        /// <summary>
        /// Gets the qualified name of the substitution group head.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public XmlQualifiedName SubstitutionGroup {
            get { return this.substitutionGroup; }
            private set { this.substitutionGroup = value; }
        }
    }
}
