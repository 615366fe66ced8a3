// Stand-in for the host's outlining: sources of outlining nodes built from text ranges.
namespace QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.Outlining
{
	using System.Collections.Generic;
	using QuaneniaSoftware.Text;
	using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.Outlining.Implementation;

	public enum AutomaticOutliningUpdateTrigger
	{
		ParseDataChanged,
	}

	public interface IOutliningNode
	{
		TextSnapshotRange SnapshotRange { get; }
		OutliningNodeDefinition Definition { get; }
		object CollapsedContent { get; }
	}

	public interface IOutliningSource
	{
		IEnumerable<IOutliningNode> GetNodes();
	}

	public interface IOutliner
	{
		AutomaticOutliningUpdateTrigger UpdateTrigger { get; }
		IOutliningSource GetOutliningSource(ITextSnapshot snapshot);
	}
}

namespace QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.Outlining.Implementation
{
	using System.Collections.Generic;
	using System.Linq;
	using QuaneniaSoftware.Text;

	/// <summary>Describes a kind of outlining node.</summary>
	public class OutliningNodeDefinition
	{
		public OutliningNodeDefinition() { IsImplementation = true; }

		/// <summary>Whether the node holds implementation detail, which "collapse to definitions" hides.</summary>
		public bool IsImplementation { get; set; }

		public virtual object GetCollapsedContent(IOutliningNode node) { return "..."; }
	}

	public class OutliningNode : IOutliningNode
	{
		public OutliningNode(TextSnapshotRange snapshotRange, OutliningNodeDefinition definition)
		{
			SnapshotRange = snapshotRange;
			Definition = definition;
		}

		public TextSnapshotRange SnapshotRange { get; }
		public OutliningNodeDefinition Definition { get; }
		public object CollapsedContent => Definition.GetCollapsedContent(this);
	}

	/// <summary>An outlining source made of the ranges added to it.</summary>
	public abstract class RangeOutliningSourceBase : IOutliningSource
	{
		private readonly List<KeyValuePair<TextRange, OutliningNodeDefinition>> ranges = new List<KeyValuePair<TextRange, OutliningNodeDefinition>>();

		protected RangeOutliningSourceBase(ITextSnapshot snapshot) { Snapshot = snapshot; }

		public ITextSnapshot Snapshot { get; private set; }

		protected void AddNode(TextRange textRange, OutliningNodeDefinition definition)
		{
			ranges.Add(new KeyValuePair<TextRange, OutliningNodeDefinition>(textRange, definition));
		}

		/// <summary>Moves the ranges onto a later or earlier snapshot of the same document.</summary>
		public void TranslateTo(ITextSnapshot snapshot)
		{
			if ((snapshot == null) || ReferenceEquals(snapshot, Snapshot))
				return;
			for (int index = 0; index < ranges.Count; index++) {
				var range = new TextSnapshotRange(Snapshot, ranges[index].Key).TranslateTo(snapshot, TextRangeTrackingModes.Default);
				ranges[index] = new KeyValuePair<TextRange, OutliningNodeDefinition>(range.TextRange, ranges[index].Value);
			}
			Snapshot = snapshot;
		}

		public IEnumerable<IOutliningNode> GetNodes()
		{
			// The nodes come back as a flat list sorted by start offset, with no parent and child
			// links, unlike the library, which nests a node inside the ranges that contain it.
			return ranges.OrderBy(r => r.Key.StartOffset).Select(r => (IOutliningNode)new OutliningNode(new TextSnapshotRange(Snapshot, r.Key), r.Value)).ToList();
		}
	}
}
