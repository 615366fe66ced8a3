using System;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Analysis.Implementation;
using QuaneniaSoftware.Text.Languages.Xml;
using QuaneniaSoftware.Text.Languages.Xml.Ast.Implementation;
using QuaneniaSoftware.Text.Parsing;

namespace QuaneniaSoftware.Text.Languages.Xml.Implementation
{
	/// <summary>
	/// Finds code blocks within Xml syntax.
	/// </summary>
	public class XmlCodeBlockFinder : LLParseDataCodeBlockFinder
	{

		/// <summary>
		/// Returns the snapshot range that should be used for the code block.
		/// </summary>
		/// <param name="searchSnapshotRange">The <see cref="TextSnapshotRange"/> that was searched.</param>
		/// <param name="astNode">The language <see cref="IAstNode"/> that was found.</param>
		/// <param name="astNodeSnapshotRange">The <see cref="TextSnapshotRange"/> of the language node.</param>
		/// <returns>A <see cref="TextSnapshotRange"/>.</returns>
		protected override TextSnapshotRange GetSnapshotRange(TextSnapshotRange searchSnapshotRange, IAstNode astNode, TextSnapshotRange astNodeSnapshotRange)
		{
			// Only element nodes that are also Element instances get name or attribute
			// narrowing; everything else uses the base behaviour.
			if ((astNode == null) || (astNode.Id != XmlAstNodeId.Element))
				return base.GetSnapshotRange(searchSnapshotRange, astNode, astNodeSnapshotRange);

			var element = astNode as Element;
			if (element == null)
				return base.GetSnapshotRange(searchSnapshotRange, astNode, astNodeSnapshotRange);

			// Try to return the range for the element name
			if ((searchSnapshotRange.Snapshot.Document == astNodeSnapshotRange.Snapshot.Document) && (!searchSnapshotRange.IsDeleted) && (!astNodeSnapshotRange.IsDeleted)) {
				// The search range is moved onto the node's snapshot so that both offsets refer to
				// the same text. The document check above makes this translation possible.
				var searchRange = searchSnapshotRange.TranslateTo(astNodeSnapshotRange.Snapshot, TextRangeTrackingModes.Default).TextRange;
				// The name starts one character after the node start, just past '<'. For a node at
				// offset 10 named "item", this gives offset 11 with length 4. A null name gives an
				// empty span.
				var elementNameRange = TextRange.FromSpan(astNodeSnapshotRange.StartOffset + 1, element.Name != null ? element.Name.Length : 0);
				// The name is chosen only when it strictly encloses the search range. When the
				// search range already equals the name, the selection widens instead of staying
				// put.
				if ((elementNameRange.Contains(searchRange)) && (searchRange != elementNameRange))
					return new TextSnapshotRange(astNodeSnapshotRange.Snapshot, elementNameRange);

				// Return the range that spans the attributes
				if (element.HasAttributes) {
					var firstAttribute = element.Attributes[0];
					var lastAttribute = element.Attributes[element.Attributes.Count - 1];

					if ((firstAttribute != null) && (firstAttribute.StartOffset.HasValue) && (lastAttribute != null) && (lastAttribute.EndOffset.HasValue)) {
						// The range runs from the first attribute's start to the last attribute's
						// end and is normalised so that start is not after end.
						var range = new TextRange(firstAttribute.StartOffset.Value, lastAttribute.EndOffset.Value).NormalizedTextRange;
						// Again only a strictly larger range is returned, so each repeated call
						// grows the selection one step further.
						if ((range.Contains(searchRange)) && (searchRange != range))
							return new TextSnapshotRange(astNodeSnapshotRange.Snapshot, range);
					}
				}
			}

			// Falls back to the whole node range when neither the name nor the attributes strictly
			// contain the search range, or when the snapshots cannot be compared.
			return base.GetSnapshotRange(searchSnapshotRange, astNode, astNodeSnapshotRange);
		}

	}
}
