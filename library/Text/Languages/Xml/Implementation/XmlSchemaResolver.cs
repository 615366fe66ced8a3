using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using QuaneniaSoftware.Internal;

namespace QuaneniaSoftware.Text.Languages.Xml.Implementation {
    /// <summary>
    /// An implementation of <see cref="IXmlSchemaResolver"/> which resolves XML Schemas.
    /// </summary>
    public class XmlSchemaResolver : IXmlSchemaResolver {
        private IDictionary<string, string> defaultNamespacePrefixMappings = new Dictionary<string, string>();
        private XmlSchemaSet schemaSet = null;
        private Dictionary<XmlQualifiedName, SubstitutionGroupSet> substitutionGroupElements = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlSchemaResolver"/> class.
        /// </summary>
        public XmlSchemaResolver() {
            defaultNamespacePrefixMappings["NamespaceMarker"] = "Marker";
        }

        /// <summary>
        /// Builds the substitution groups.
        /// </summary>
        private void BuildSubstitutionGroups() {
            // The loop runs at most once; every path ends in break, so it only serves as an exit
            // point for the early return when the groups are already current.
            while ((schemaSet != null)) {
                // Compiling first is required because GlobalElements and the resolved element
                // types are only filled in by Compile; compiling also discards any groups built
                // from the previous compile.
                if ((schemaSet.IsCompiled == false)) {
                    schemaSet.Compile();
                    substitutionGroupElements = null;
                }
                // Groups survive until the set is recompiled or replaced through the SchemaSet
                // setter, so repeated reads of SchemaSet do not rebuild them.
                if ((substitutionGroupElements != null)) {
                    break;
                }

                // The dictionary is assigned before the scan so that the GetResolvedSchemaElement
                // call below, which reads SchemaSet and re-enters this method, finds it non-null
                // and breaks instead of recursing.
                substitutionGroupElements = new Dictionary<XmlQualifiedName, SubstitutionGroupSet>();
                if ((schemaSet.GlobalElements != null)) {
                    foreach (XmlSchemaElement element in schemaSet.GlobalElements.Values) {
                        // Only global elements that name a head are grouped; the key is the head's
                        // name, so members that share a head end up in one set.
                        if (((element.SubstitutionGroup != null) && (element.SubstitutionGroup.IsEmpty == false))) {
                            SubstitutionGroupSet childElements;
                            if ((substitutionGroupElements.TryGetValue(element.SubstitutionGroup, out childElements) == false)) {
                                childElements = new SubstitutionGroupSet(element.SubstitutionGroup);
                                substitutionGroupElements[element.SubstitutionGroup] = childElements;
                            }

                            XmlSchemaElement refElement = this.GetResolvedSchemaElement(element);
                            // Abstract members are left out because they can never appear in an
                            // instance document, so they are no use for completion.
                            if ((refElement.IsAbstract == false)) {
                                childElements.Add(refElement);
                            }

                        }

                    }
                }

                break;
            }
        }

        /// <summary>
        /// Finds all child elements referenced by the specified particle.
        /// </summary>
        /// <param name="particle">The particle.</param>
        /// <param name="elements">The collection of child elements to populate.</param>
        /// <param name="namespaceUri">The URI for the namespace of which the specified particle is a child.</param>
        private void FindChildElements(XmlSchemaParticle particle, HashSet<XmlSchemaElement> elements, string namespaceUri) {
            XmlSchemaElement element = particle as XmlSchemaElement;
            if ((element != null)) {
                // A particle that is an element reference carries no type of its own, so it is
                // swapped for the global declaration before it is added or looked up as a group
                // head.
                element = this.GetResolvedSchemaElement(element);
                // An abstract head is not offered itself, but its substitution group members still
                // are.
                if ((element.IsAbstract == false)) {
                    elements.Add(element);
                }

                SubstitutionGroupSet substitutionGroupChildElements;
                // The null check covers the case where SchemaSet has not been read since the last
                // change, so no groups have been built yet.
                if (((substitutionGroupElements != null) && substitutionGroupElements.TryGetValue(element.QualifiedName, out substitutionGroupChildElements))) {
                    foreach (XmlSchemaElement substitutionGroupChildElement in substitutionGroupChildElements) {
                        elements.Add(substitutionGroupChildElement);
                    }

                }
            }
            else {
                XmlSchemaGroupBase groupBase = particle as XmlSchemaGroupBase;
                if ((groupBase != null)) {
                    foreach (object item in groupBase.Items) {
                        XmlSchemaParticle childParticle = item as XmlSchemaParticle;
                        if ((childParticle != null)) {
                            // Sequences, choices and alls nest, so recursion flattens every level
                            // into the same set; the HashSet drops duplicates reached along
                            // several paths.
                            this.FindChildElements(childParticle, elements, namespaceUri);
                        }

                    }
                }
                else {
                    XmlSchemaAny any = particle as XmlSchemaAny;
                    if ((any != null)) {
                        // The parent's namespace is passed so that a wildcard such as
                        // ##targetNamespace or ##other can be judged against it.
                        WordFilter namespaceTest = new WordFilter(any.Namespace, namespaceUri);
                        HashSet<XmlSchemaElement> anyElements = this.GetMatchingSchemaElements(namespaceTest);
                        elements.UnionWith(anyElements);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a matching schema element for the specified name.
        /// </summary>
        /// <param name="name">A (possibly) qualified name of the child XML element.</param>
        /// <param name="namespaceTest">The namespace test.</param>
        /// <returns>The matchinge <see cref="XmlSchemaElement"/>.</returns>
        private XmlSchemaElement GetMatchingSchemaElement(XmlQualifiedName name, WordFilter namespaceTest) {
            // A null name fails here, even though GetGlobalSchemaElement does no check of its own.
            if ((name == null)) {
                throw new ArgumentNullException("name");
            }

            IEnumerable<XmlSchemaElement> elements = this.GetMatchingSchemaElements(namespaceTest);
            if ((elements != null)) {
                foreach (XmlSchemaElement element in elements) {
                    // XmlQualifiedName equality compares both the local name and the namespace, so
                    // a name with no namespace matches only elements with no namespace.
                    if ((element.QualifiedName == name)) {
                        return element;
                    }

                }
            }

            return null;
        }

        /// <summary>
        /// Returns the matching set of schema elements.
        /// </summary>
        /// <param name="namespaceTest">The namespace test.</param>
        /// <returns>The matching set of schema elements.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        private HashSet<XmlSchemaElement> GetMatchingSchemaElements(WordFilter namespaceTest) {
            HashSet<XmlSchemaElement> result = new HashSet<XmlSchemaElement>();

            // Reading SchemaSet here compiles the set and builds the substitution groups as a side
            // effect.
            if (((this.SchemaSet == null) || (this.SchemaSet.GlobalElements == null))) {
                return result;
            }

            // Find all elements that match the namespace filter
            foreach (XmlSchemaElement element in this.SchemaSet.GlobalElements.Values) {
                // Abstract elements are never returned, so GetGlobalSchemaElement cannot find an
                // abstract head by name.
                if ((element.IsAbstract == false)) {
                    // A null filter accepts every namespace, which is how the global lookups ask
                    // for all elements.
                    if (((namespaceTest == null) || namespaceTest.IsAllowed(element.QualifiedName.Namespace))) {
                        result.Add(element);
                    }

                }
            }

            return result;
        }

        /// <summary>
        /// Returns the specified element or a referenced element.
        /// </summary>
        /// <param name="element">The specified element.</param>
        /// <returns>The specified element or a referenced element.</returns>
        private XmlSchemaElement GetResolvedSchemaElement(XmlSchemaElement element) {
            while ((element != null)) {
                // RefName is an empty name, not null, on a declaration with no ref; a lookup with
                // it finds nothing, so the element itself is returned.
                if ((element.RefName != null)) {
                    // Abstract elements are looked up too, so that a reference to an abstract head
                    // resolves to the head and is left out as abstract.
                    XmlSchemaSet set = this.SchemaSet;
                    XmlSchemaElement refElement = ((set != null) && (set.GlobalElements != null)) ? set.GlobalElements[element.RefName] as XmlSchemaElement : null;
                    // If the referenced element is not found, the reference itself is returned
                    // unchanged.
                    if ((refElement != null)) {
                        return refElement;
                    }

                }

                break;
            }

            return element;
        }

        /// <summary>
        /// Reads a schema from the specified stream without resolving external resources.
        /// </summary>
        /// <param name="stream">The schema stream to read.</param>
        /// <returns>The <see cref="XmlSchema"/> that was read.</returns>
        private static XmlSchema ReadSchema(Stream stream) {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Parse;
            // With no resolver, external entities and DTDs are not fetched; DTDs that are inline
            // are still parsed.
            settings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(stream, settings)) {
                // Passing a null validation handler makes schema syntax errors throw instead of
                // being collected.
                return XmlSchema.Read(reader, null);
            }
        }

        /// <summary>
        /// Compiles the specified <paramref name="schema"/> into the <see cref="SchemaSet"/>.
        /// </summary>
        /// <param name="schema">The <see cref="XmlSchema"/> to add.</param>
        public void AddSchema(XmlSchema schema) {
            if ((schema == null)) {
                throw new ArgumentNullException("schema");
            }

            if ((this.schemaSet == null)) {
                this.schemaSet = new XmlSchemaSet();
            }

            // The set is not compiled here; compilation is deferred to the next SchemaSet read, so
            // several schemas can be added before one compile.
            this.schemaSet.Add(schema);
        }

        /// <summary>
        /// Adds the schema file at the specified path.
        /// </summary>
        /// <param name="path">The schema path to add.</param>
        public void AddSchemaFromFile(string path) {
            if ((path == null)) {
                throw new ArgumentNullException("path");
            }

            using (FileStream stream = File.OpenRead(path)) {
                this.AddSchema(ReadSchema(stream));
            }
        }

        /// <summary>
        /// Adds the schema stream.
        /// </summary>
        /// <param name="stream">The schema stream to add.</param>
        public void AddSchemaFromStream(Stream stream) {
            if ((stream == null)) {
                throw new ArgumentNullException("stream");
            }

            this.AddSchema(ReadSchema(stream));
        }

        /// <summary>
        /// Adds the schema contained in the specified string.
        /// </summary>
        /// <param name="schemaData">The schema data to add.</param>
        public void AddSchemaFromString(string schemaData) {
            if ((schemaData == null)) {
                throw new ArgumentNullException("schemaData");
            }

            using (MemoryStream schemaDataStream = new MemoryStream()) {
                // The writer is not disposed, because disposing it would also close the
                // MemoryStream before it is rewound and read.
                StreamWriter writer = new StreamWriter(schemaDataStream);
                writer.Write(schemaData);
                writer.Flush();
                // The stream is rewound because writing leaves its position at the end.
                schemaDataStream.Position = 0;
                this.AddSchema(ReadSchema(schemaDataStream));
            }
        }

        /// <summary>
        /// Gets the default namespace.
        /// </summary>
        public string DefaultNamespace {
            get {
                string defaultNamespace;
                // The empty prefix key holds the default namespace, and that entry is shared with
                // DefaultNamespacePrefixMappings.
                if ((this.defaultNamespacePrefixMappings.TryGetValue(string.Empty, out defaultNamespace))) {
                    return defaultNamespace;
                }

                return null;
            }
            set {
                // A null or empty value removes the default namespace instead of storing an empty
                // one.
                if (string.IsNullOrEmpty(value)) {
                    if (this.defaultNamespacePrefixMappings.ContainsKey(string.Empty)) {
                        this.defaultNamespacePrefixMappings.Remove(string.Empty);
                    }

                }
                else {
                    this.defaultNamespacePrefixMappings[string.Empty] = value;
                }
            }
        }

        /// <summary>
        /// Gets a dictionary which contains a mapping of default namespace prefixes to the namespaces they represent.
        /// </summary>
        /// <value>The default namespace prefixes.</value>
        public IDictionary<string, string> DefaultNamespacePrefixMappings {
            get { return this.defaultNamespacePrefixMappings; }
        }

        /// <summary>
        /// Returns the <see cref="XmlSchemaElement"/> matching an specified name for any potential children of the <paramref name="parentElement"/>.
        /// </summary>
        /// <param name="parentElement">The parent <see cref="XmlSchemaElement"/>.</param>
        /// <param name="name">A (possibly) qualified name of the child XML element.</param>
        /// <returns>An <see cref="XmlSchemaElement"/>, or <see langword="null"/> if no match was found.</returns>
        public XmlSchemaElement GetChildSchemaElement(XmlSchemaElement parentElement, XmlQualifiedName name) {
            if ((parentElement == null)) {
                throw new ArgumentNullException("parentElement");
            }

            if ((name == null)) {
                throw new ArgumentNullException("name");
            }

            // A linear scan of the children is enough here, since the child sets are built fresh
            // on every call.
            IEnumerable<XmlSchemaElement> childElements = this.GetChildSchemaElements(parentElement);
            if ((childElements != null)) {
                foreach (XmlSchemaElement element in childElements) {
                    if ((element.QualifiedName == name)) {
                        return element;
                    }

                }
            }

            return null;
        }

        /// <summary>
        /// Lists the <see cref="XmlSchemaElement"/>s that are direct children of the specified parent element.
        /// </summary>
        /// <param name="parentElement">The parent <see cref="XmlSchemaElement"/>.</param>
        /// <returns>The collection of child <see cref="XmlSchemaElement"/>s.</returns>
        public IEnumerable<XmlSchemaElement> GetChildSchemaElements(XmlSchemaElement parentElement) {
            if ((parentElement == null)) {
                throw new ArgumentNullException("parentElement");
            }

            HashSet<XmlSchemaElement> result = new HashSet<XmlSchemaElement>();

            XmlSchemaComplexType complexType = parentElement.ElementSchemaType as XmlSchemaComplexType;
            if (((complexType != null) && (complexType.ContentTypeParticle != null))) {
                // The parent's namespace becomes the context for any wildcards in its content
                // model.
                this.FindChildElements(complexType.ContentTypeParticle, result, parentElement.QualifiedName.Namespace);
            }

            return result;
        }

        /// <summary>
        /// Gets the documentation.
        /// </summary>
        /// <param name="source">The source</param>
        /// <returns>The documentation.</returns>
        public virtual string GetDocumentation(XmlSchemaAnnotated source) {
            if ((source == null)) {
                throw new ArgumentNullException("source");
            }

            StringBuilder result = new StringBuilder();

            // This loop also runs at most once; it only guards against a missing annotation.
            while ((source.Annotation != null)) {
                foreach (object item in source.Annotation.Items) {
                    XmlSchemaDocumentation documentation = item as XmlSchemaDocumentation;
                    if ((documentation == null)) {
                        continue;
                    }

                    XmlNode[] markup = documentation.Markup;
                    // Each non-empty node becomes one trimmed line ending in "\n", so the text of
                    // several documentation blocks is joined line by line.
                    for (int index = 0; (index < markup.Length); index++) {
                        XmlNode node = markup[index];
                        if ((node == null)) {
                            continue;
                        }

                        if (string.IsNullOrEmpty(node.InnerText)) {
                            continue;
                        }

                        result.Append(node.InnerText.Trim() + "\n");
                    }
                }

                break;
            }

            return result.ToString();
        }

        /// <summary>
        /// Gets a global <see cref="XmlSchemaElement"/> matching the name.
        /// </summary>
        /// <param name="name">The qualified name of the global XML element.</param>
        /// <returns>An <see cref="XmlSchemaElement"/>, or <see langword="null"/> if no match was found.</returns>
        public XmlSchemaElement GetGlobalSchemaElement(XmlQualifiedName name) {
            return this.GetMatchingSchemaElement(name, null);
        }

        /// <summary>
        /// Lists all global <see cref="XmlSchemaElement"/>s in the schema.
        /// </summary>
        /// <returns>The collection of global <see cref="XmlSchemaElement"/>s.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public IEnumerable<XmlSchemaElement> GetGlobalSchemaElements() {
            return this.GetMatchingSchemaElements(null);
        }

        /// <summary>
        /// Lists all <see cref="XmlSchemaAttribute"/>s for the specified XML element.
        /// </summary>
        /// <param name="parentElement">The <see cref="XmlSchemaElement"/> to get attributes for.</param>
        /// <returns>The collection of <see cref="XmlSchemaAttribute"/>s.</returns>
        public IEnumerable<XmlSchemaAttribute> GetSchemaAttributes(XmlSchemaElement parentElement) {
            if ((parentElement == null)) {
                throw new ArgumentNullException("parentElement");
            }

            List<XmlSchemaAttribute> result = new List<XmlSchemaAttribute>();

            XmlSchemaComplexType type = parentElement.ElementSchemaType as XmlSchemaComplexType;
            if ((type != null)) {
                // AttributeUses is filled in only after compilation and includes inherited
                // attributes; anything that is not an XmlSchemaAttribute is skipped.
                foreach (object attribute in type.AttributeUses.Values) {
                    XmlSchemaAttribute schemaAttribute = attribute as XmlSchemaAttribute;
                    if ((schemaAttribute != null)) {
                        result.Add(this.ResolveSchemaAttribute(schemaAttribute));
                    }

                }
            }

            return result;
        }

        /// <summary>
        /// Returns the content type of the element.
        /// </summary>
        /// <param name="element">The XML element.</param>
        /// <returns>An <see cref="XmlSchemaContentType"/>.</returns>
        public static XmlSchemaContentType GetSchemaElementContentType(XmlSchemaElement element) {
            if ((element == null)) {
                throw new ArgumentNullException("element");
            }

            XmlSchemaType type = element.ElementSchemaType;
            // An element with no resolved type is treated as mixed, so both text and child
            // elements stay allowed.
            if (((type == null) || type.IsMixed)) {
                return XmlSchemaContentType.Mixed;
            }

            XmlSchemaComplexType complexType = type as XmlSchemaComplexType;
            if ((complexType != null)) {
                return complexType.ContentType;
            }

            // Any other type is simple, so it can hold only text.
            return XmlSchemaContentType.TextOnly;
        }

        /// <summary>
        /// Lists all <see cref="XmlSchemaFacet"/>s for the specified XML element.
        /// </summary>
        /// <param name="element">The <see cref="XmlSchemaElement"/> to get content facets for.</param>
        /// <returns>The collection of <see cref="XmlSchemaFacet"/>s.</returns>
        public static IEnumerable<XmlSchemaFacet> GetSchemaElementContentFacets(XmlSchemaElement element) {
            if ((element == null)) {
                throw new ArgumentNullException("element");
            }

            List<XmlSchemaFacet> result = new List<XmlSchemaFacet>();

            // Only facets declared directly on a simple type restriction are returned; list and
            // union types, and facets on base types, yield an empty list.
            XmlSchemaSimpleType type = element.ElementSchemaType as XmlSchemaSimpleType;
            if ((type != null)) {
                XmlSchemaSimpleTypeRestriction restriction = type.Content as XmlSchemaSimpleTypeRestriction;
                if ((restriction != null)) {
                    foreach (object item in restriction.Facets) {
                        XmlSchemaFacet facet = (XmlSchemaFacet)item;
                        result.Add(facet);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Loads the specified <paramref name="schema"/>.
        /// </summary>
        /// <param name="schema">The <see cref="XmlSchema"/> to load.</param>
        public void LoadSchema(XmlSchema schema) {
            // Going through the property setter also clears the cached substitution groups, so the
            // load starts from a fresh set.
            this.SchemaSet = null;
            this.AddSchema(schema);
        }

        /// <summary>
        /// Loads the schema file at the specified path.
        /// </summary>
        /// <param name="path">The schema path to load.</param>
        public void LoadSchemaFromFile(string path) {
            this.SchemaSet = null;
            this.AddSchemaFromFile(path);
        }

        /// <summary>
        /// Loads the schema stream.
        /// </summary>
        /// <param name="stream">The schema stream to load.</param>
        public void LoadSchemaFromStream(Stream stream) {
            this.SchemaSet = null;
            this.AddSchemaFromStream(stream);
        }

        /// <summary>
        /// Loads the schema contained in the specified string.
        /// </summary>
        /// <param name="schemaData">The schema data to load.</param>
        public void LoadSchemaFromString(string schemaData) {
            this.SchemaSet = null;
            this.AddSchemaFromString(schemaData);
        }

        /// <summary>
        /// Resolves the specified schema attribute.
        /// </summary>
        /// <param name="attribute">The attribute to resolve.</param>
        /// <returns>The <see cref="XmlSchemaAttribute"/>.</returns>
        public XmlSchemaAttribute ResolveSchemaAttribute(XmlSchemaAttribute attribute) {
            while ((attribute != null)) {
                if ((attribute.RefName != null)) {
                    XmlSchemaSet set = this.SchemaSet;
                    if (((set != null) && (set.GlobalAttributes != null))) {
                        XmlSchemaAttribute refAttribute = set.GlobalAttributes[attribute.RefName] as XmlSchemaAttribute;
                        if ((refAttribute != null)) {
                            return refAttribute;
                        }

                    }
                }

                break;
            }

            return attribute;
        }

        /// <summary>
        /// Gets the <see cref="XmlSchemaSet"/>.
        /// </summary>
        public XmlSchemaSet SchemaSet {
            get {
                this.BuildSubstitutionGroups();
                return this.schemaSet;
            }
            set {
                this.schemaSet = value;
                this.substitutionGroupElements = null;
            }
        }
    }
}
