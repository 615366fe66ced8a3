/*
 * These tests check how XmlSchemaResolver loads XSD text from a string, a stream or a file, and
 * what it answers about the compiled schemas. This covers global elements by qualified name, child
 * elements reached through nesting, references, substitution groups and wildcards, attributes,
 * documentation, content types, facets and the default namespace. Most tests start from Load over
 * the shared Schema in urn:t. Global looks names up in urn:t and Names gives a sorted comma list
 * to compare against. Single builds a one-element schema for tests that add or replace schemas.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using QuaneniaSoftware.Text.Languages.Xml.Implementation;
using Xunit;

public class SchemaResolverTests
{
	/// <summary>
	/// Each part serves one test: shape is an abstract head, with circle in its group and ring
	/// substituting for circle. Root refers to global attribute lang, note is mixed with an
	/// optional size, size restricts strings to two values, and wild takes any element from urn:a
	/// or urn:b.
	/// </summary>
	private const string Schema = @"<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' xmlns:t='urn:t' targetNamespace='urn:t' elementFormDefault='qualified'>
	<xs:attribute name='lang' type='xs:string'/>
	<xs:element name='root'>
		<xs:annotation><xs:documentation> The root. </xs:documentation><xs:documentation>Second.</xs:documentation></xs:annotation>
		<xs:complexType>
			<xs:sequence>
				<xs:element name='title' type='xs:string'/>
				<xs:choice><xs:element ref='t:note'/><xs:sequence><xs:element ref='t:shape' maxOccurs='unbounded'/></xs:sequence></xs:choice>
			</xs:sequence>
			<xs:attribute name='id' type='xs:ID'/>
			<xs:attribute ref='t:lang'/>
		</xs:complexType>
	</xs:element>
	<xs:element name='note'><xs:complexType mixed='true'><xs:sequence><xs:element ref='t:size' minOccurs='0'/></xs:sequence></xs:complexType></xs:element>
	<xs:element name='shape' abstract='true'/>
	<xs:element name='circle' substitutionGroup='t:shape'/>
	<xs:element name='ring' substitutionGroup='t:circle'/>
	<xs:element name='size'><xs:simpleType><xs:restriction base='xs:string'><xs:enumeration value='small'/><xs:enumeration value='large'/></xs:restriction></xs:simpleType></xs:element>
	<xs:element name='wild'><xs:complexType><xs:sequence><xs:any namespace='urn:a urn:b'/></xs:sequence></xs:complexType></xs:element>
</xs:schema>";

	/// <summary>
	/// Only top-level elements appear here, sorted ordinally; the abstract shape and the local
	/// title are absent.
	/// </summary>
	private const string Globals = "circle,note,ring,root,size,wild";

	private static string Single(string ns, string element, string import = "")
	{
		// The import text goes before the element. For example, Single("urn:a", "name='a1'") gives
		// a schema with target urn:a holding only the element a1.
		return "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' xmlns:t='urn:t' targetNamespace='" + ns + "'>" + import + "<xs:element " + element + "/></xs:schema>";
	}

	private static XmlSchemaResolver Load()
	{
		XmlSchemaResolver resolver = new XmlSchemaResolver();
		resolver.LoadSchemaFromString(Schema);
		return resolver;
	}

	private static XmlSchemaElement Global(XmlSchemaResolver resolver, string name)
	{
		// Gives null when no global element has that name in urn:t, as with the abstract shape.
		return resolver.GetGlobalSchemaElement(new XmlQualifiedName(name, "urn:t"));
	}

	private static string Names(IEnumerable<XmlSchemaElement> elements)
	{
		// Sorting with ordinal comparison makes the result independent of the order in which the
		// resolver enumerates elements.
		return string.Join(",", elements.Select(e => e.QualifiedName.Name).OrderBy(n => n, System.StringComparer.Ordinal));
	}

	[Fact]
	public void LoadFromString_GivesGlobalElementsByQualifiedNameWithoutAbstractOnes()
	{
		XmlSchemaResolver resolver = Load();
		Assert.Equal(Globals, Names(resolver.GetGlobalSchemaElements()));
		Assert.Equal("root", Global(resolver, "root").Name);
		// With no namespace the name does not match root, which is in urn:t.
		Assert.Null(resolver.GetGlobalSchemaElement(new XmlQualifiedName("root")));
		Assert.Null(Global(resolver, "shape"));
	}

	[Fact]
	public void LoadFromStreamAndFile_GiveTheGlobalElements()
	{
		XmlSchemaResolver resolver = new XmlSchemaResolver();
		using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(Schema)))
			resolver.LoadSchemaFromStream(stream);
		Assert.Equal(Globals, Names(resolver.GetGlobalSchemaElements()));

		string path = Path.GetTempFileName();
		try
		{
			File.WriteAllText(path, Schema);
			resolver = new XmlSchemaResolver();
			resolver.LoadSchemaFromFile(path);
			Assert.Equal(Globals, Names(resolver.GetGlobalSchemaElements()));
		}
		finally
		{
			File.Delete(path);
		}
	}

	[Fact]
	public void ChildElements_FollowNestingReferencesAndSubstitutionMembers()
	{
		XmlSchemaResolver resolver = Load();
		XmlSchemaElement root = Global(resolver, "root");
		IEnumerable<XmlSchemaElement> children = resolver.GetChildSchemaElements(root);
		Assert.Contains(Global(resolver, "note"), children);
		// note comes through the choice's reference, and circle stands in for the abstract shape
		// through the substitution group.
		Assert.Contains(Global(resolver, "circle"), children);
		Assert.Equal("title", resolver.GetChildSchemaElement(root, new XmlQualifiedName("title", "urn:t")).Name);
		// elementFormDefault='qualified' puts the local title in urn:t, so the unqualified name
		// finds nothing.
		Assert.Null(resolver.GetChildSchemaElement(root, new XmlQualifiedName("title")));
	}

	[Fact]
	public void ChildElements_LeaveOutAbstractSubstitutionHead()
	{
		XmlSchemaResolver resolver = Load();
		Assert.DoesNotContain("shape", Names(resolver.GetChildSchemaElements(Global(resolver, "root"))).Split(','));
	}

	[Fact]
	public void AddSchema_AfterARead_RecompilesAndRebuildsSubstitutionGroups()
	{
		XmlSchemaResolver resolver = Load();
		Assert.DoesNotContain(resolver.GetChildSchemaElements(Global(resolver, "root")), e => e.Name == "triangle");
		// triangle lives in urn:x and joins shape's group through the import. Adding it after the
		// earlier read must still extend root's children.
		resolver.AddSchemaFromString(Single("urn:x", "name='triangle' substitutionGroup='t:shape'", "<xs:import namespace='urn:t'/>"));
		Assert.Contains(resolver.GetChildSchemaElements(Global(resolver, "root")), e => e.Name == "triangle");
	}

	[Fact]
	public void Wildcard_WithNamespaceList_OffersGlobalElementsOfThoseNamespaces()
	{
		XmlSchemaResolver resolver = Load();
		resolver.AddSchemaFromString(Single("urn:a", "name='a1'"));
		resolver.AddSchemaFromString(Single("urn:b", "name='b1'"));
		resolver.AddSchemaFromString(Single("urn:c", "name='c1'"));
		// The wildcard names urn:a and urn:b, so c1 in urn:c is left out.
		Assert.Equal("a1,b1", Names(resolver.GetChildSchemaElements(Global(resolver, "wild"))));
	}

	[Fact]
	public void LoadSchema_ReplacesWhatAddAccumulated()
	{
		XmlSchemaResolver resolver = new XmlSchemaResolver();
		resolver.AddSchemaFromString(Single("urn:a", "name='a1'"));
		Assert.Equal("a1", Names(resolver.GetGlobalSchemaElements()));
		resolver.AddSchemaFromString(Single("urn:b", "name='b1'"));
		Assert.Equal("a1,b1", Names(resolver.GetGlobalSchemaElements()));
		// Load discards a1 and b1 gathered by the two Add calls, while each Add kept what was
		// already there.
		resolver.LoadSchemaFromString(Single("urn:c", "name='c1'"));
		Assert.Equal("c1", Names(resolver.GetGlobalSchemaElements()));
	}

	[Fact]
	public void SchemaAttributes_ResolveGlobalAttributeReference()
	{
		XmlSchemaResolver resolver = Load();
		XmlSchemaAttribute[] attributes = resolver.GetSchemaAttributes(Global(resolver, "root")).OrderBy(a => a.QualifiedName.Name).ToArray();
		Assert.Equal(new[] { "id", "lang" }, attributes.Select(a => a.QualifiedName.Name));
		// The reference is resolved to the very global attribute object in the schema set, not to
		// a copy.
		Assert.Same(resolver.SchemaSet.GlobalAttributes[new XmlQualifiedName("lang", "urn:t")], attributes[1]);
	}

	[Fact]
	public void Documentation_JoinsTrimmedTextLines()
	{
		XmlSchemaResolver resolver = Load();
		// Each documentation entry is trimmed and followed by "\n". An element without annotation
		// gives an empty string rather than null.
		Assert.Equal("The root.\nSecond.\n", resolver.GetDocumentation(Global(resolver, "root")));
		Assert.Equal("", resolver.GetDocumentation(Global(resolver, "note")));
	}

	[Theory]
	[InlineData("root", XmlSchemaContentType.ElementOnly)]
	[InlineData("note", XmlSchemaContentType.Mixed)]
	[InlineData("size", XmlSchemaContentType.TextOnly)]
	[InlineData("circle", XmlSchemaContentType.Mixed)]
	public void ContentType_FollowsElementType(string name, XmlSchemaContentType expected)
	{
		Assert.Equal(expected, XmlSchemaResolver.GetSchemaElementContentType(Global(Load(), name)));
	}

	[Fact]
	public void ContentFacets_ListEnumerationsOfSimpleTypeRestriction()
	{
		XmlSchemaResolver resolver = Load();
		// Enumeration values come back in schema order, and an element without a simple-type
		// restriction has no facets.
		Assert.Equal(new[] { "small", "large" }, XmlSchemaResolver.GetSchemaElementContentFacets(Global(resolver, "size")).Select(f => f.Value));
		Assert.Empty(XmlSchemaResolver.GetSchemaElementContentFacets(Global(resolver, "root")));
	}

	[Fact]
	public void DefaultNamespace_IsTheEmptyPrefixMapping()
	{
		XmlSchemaResolver resolver = new XmlSchemaResolver();
		resolver.DefaultNamespace = "urn:t";
		// Setting DefaultNamespace maps the empty prefix, and setting it to null removes that
		// mapping.
		Assert.Equal("urn:t", resolver.DefaultNamespacePrefixMappings[""]);
		resolver.DefaultNamespace = null;
		Assert.False(resolver.DefaultNamespacePrefixMappings.ContainsKey(""));
		Assert.Null(resolver.DefaultNamespace);
	}
}
