namespace QuaneniaSoftware.Internal
{
	using System.Collections.Generic;
	using QuaneniaSoftware.Text;
	using QuaneniaSoftware.Text.Parsing;

	/// <summary>
	/// Gathers what is known of one element while an XML context is built: its name and its range,
	/// its AST node, its attribute names, the namespaces it declares and the range of its end tag.
	/// </summary>
	internal class XmlElementInfo
	{
		private IAstNode astNode;
		private TextSnapshotRange nameRange;
		private List<ElementName> attributes = new List<ElementName>();
		private Dictionary<string, string> namespaceDeclarations = new Dictionary<string, string>();
		private TextSnapshotRange? endTagRange;

		/// <summary>Returns the AST node of the element, if it came from the AST.</summary>
		public IAstNode GetAstNode()
		{
			return astNode;
		}

		/// <summary>Sets the AST node of the element.</summary>
		public void SetAstNode(IAstNode value)
		{
			astNode = value;
		}

		/// <summary>Returns the range of the element's name in its start tag.</summary>
		public TextSnapshotRange GetNameRange()
		{
			return nameRange;
		}

		/// <summary>Sets the range of the element's name in its start tag.</summary>
		public void SetNameRange(TextSnapshotRange value)
		{
			nameRange = value;
		}

		/// <summary>Takes the element's trimmed name, as the AST gives it; the name range holds the same text, so it is not kept.</summary>
		public void SetName(string value)
		{
		}

		/// <summary>Returns the names of the element's attributes.</summary>
		public List<ElementName> GetAttributes()
		{
			return attributes;
		}

		/// <summary>Returns the namespaces the element declares, keyed by prefix; the default namespace has the empty prefix.</summary>
		public Dictionary<string, string> GetNamespaceDeclarations()
		{
			return namespaceDeclarations;
		}

		/// <summary>Returns the range of the element's end tag, or <see langword="null"/> when it has none.</summary>
		public TextSnapshotRange? GetEndTagRange()
		{
			return endTagRange;
		}

		/// <summary>Sets the range of the element's end tag.</summary>
		public void SetEndTagRange(TextSnapshotRange? value)
		{
			endTagRange = value;
		}
	}
}
