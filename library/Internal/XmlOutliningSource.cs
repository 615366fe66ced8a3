/*
 * Builds outlining ranges for XML elements from a parse tree. The constructor passes each
 * top-level AST child to AddRangeNodes. AddRangeNodes adds one range for each element that has
 * content and an end tag, then recurses into that element's content one level deeper. Level 0 uses
 * the top-level definition and deeper levels use the plain element definition.
 */
namespace QuaneniaSoftware.Internal
{
	using System.Diagnostics.CodeAnalysis;
	using QuaneniaSoftware.Text;
	using QuaneniaSoftware.Text.Languages.Xml.Ast.Implementation;
	using QuaneniaSoftware.Text.Parsing;
	using QuaneniaSoftware.Text.Parsing.LLParser;
	using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.Outlining;
	using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.Outlining.Implementation;

	/// <summary>
	/// Represents an outlining source for an XML parse tree.
	/// </summary>
	internal partial class XmlOutliningSource : RangeOutliningSourceBase {

		private const int ElementNodeId = XmlAstNodeId.Element;

		/// <summary>
		/// Shared by all instances and created once in the static constructor.
		/// </summary>
		private static OutliningNodeDefinition elementDefinition;
		private static OutliningNodeDefinition topLevelElementDefinition;

		static XmlOutliningSource() {
			Bootstrap.Initialize();
			elementDefinition = new XmlOutliningNodeDefinition();
			topLevelElementDefinition = new TopLevelOutliningNodeDefinition();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlOutliningSource"/> class from the top-level nodes of the parse data's AST.
		/// </summary>
		public XmlOutliningSource(QuaneniaSoftware.Text.Languages.Xml.IXmlParseData parseData) : base(parseData.Snapshot) {
			if (parseData.Ast != null) {
				foreach (var childNode in parseData.Ast.Children)
					this.AddRangeNodes(childNode, 0);
			}
		}

		private void AddRangeNodes(IAstNode astNode, int elementLevel) {
			if (astNode == null)
				return;

			if (astNode.Id != ElementNodeId)
				return;

			var element = astNode as Element;
			// An element with no content nodes gets no range and has no children to visit.
			if ((element == null) || (element.Content == null) || !element.Content.HasNodes)
				return;

			int? startOffset = element.StartOffset;
			int? endOffset;
			// The range starts after "<" and the name, and ends one before the end tag's end
			// offset; for example, start 10, name "root" and an end tag ending at 40 give 15 to
			// 39.
			if ((startOffset != null) && (element.EndTag != null) && ((endOffset = element.EndTag.EndOffset) != null))
				this.AddNode(new TextRange(startOffset.Value + 1 + (element.Name ?? string.Empty).Length, endOffset.Value - 1), (elementLevel == 0) ? topLevelElementDefinition : elementDefinition);

			foreach (var childNode in element.Content.Nodes)
				this.AddRangeNodes(childNode, elementLevel + 1);
		}
	}
}
