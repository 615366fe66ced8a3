// Stand-in for the host's code-block finder over LL parse data.
namespace QuaneniaSoftware.Text.Analysis.Implementation
{
	using QuaneniaSoftware.Text.Parsing;
	using QuaneniaSoftware.Text.Parsing.LLParser;

	/// <summary>Finds the smallest AST node whose range holds the searched range and is larger than it.</summary>
	public class LLParseDataCodeBlockFinder : ICodeBlockFinder
	{
		public TextSnapshotRange? Find(TextSnapshotRange snapshotRange)
		{
			var document = snapshotRange.Snapshot?.Document as ICodeDocument;
			var parseData = (document != null) ? document.ParseData as ILLParseData : null;
			if ((parseData == null) || (parseData.Ast == null))
				return null;
			var snapshot = parseData.Snapshot ?? snapshotRange.Snapshot;
			var search = snapshotRange.TranslateTo(snapshot, TextRangeTrackingModes.Default).TextRange;
			IAstNode found = null;
			for (var node = parseData.Ast; node != null; ) {
				if (Encloses(node, search))
					found = node;
				IAstNode next = null;
				foreach (var child in node.Children) {
					if (child.StartOffset.HasValue && child.EndOffset.HasValue && new TextRange(child.StartOffset.Value, child.EndOffset.Value).Contains(search)) {
						next = child;
						break;
					}
				}
				node = next;
			}
			if (found == null)
				return null;
			var nodeRange = new TextSnapshotRange(snapshot, found.StartOffset.Value, found.EndOffset.Value);
			return GetSnapshotRange(new TextSnapshotRange(snapshot, search), found, nodeRange);
		}

		protected virtual TextSnapshotRange GetSnapshotRange(TextSnapshotRange searchSnapshotRange, IAstNode astNode, TextSnapshotRange astNodeSnapshotRange)
		{
			return astNodeSnapshotRange;
		}

		private static bool Encloses(IAstNode node, TextRange search)
		{
			if (!node.StartOffset.HasValue || !node.EndOffset.HasValue)
				return false;
			var range = new TextRange(node.StartOffset.Value, node.EndOffset.Value);
			return range.Contains(search) && (range != search);
		}
	}
}
