// Stand-in for the host's text model: offsets, positions and ranges, plain value types.
namespace QuaneniaSoftware.Text
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;

	/// <summary>A range of offsets; the end may lie before the start.</summary>
	public struct TextRange : IEquatable<TextRange>
	{
		public TextRange(int offset) : this(offset, offset) { }

		public TextRange(int startOffset, int endOffset)
		{
			StartOffset = startOffset;
			EndOffset = endOffset;
		}

		public int StartOffset { get; }
		public int EndOffset { get; }
		public int Length => EndOffset - StartOffset;
		public int AbsoluteLength => Math.Abs(Length);
		public int FirstOffset => Math.Min(StartOffset, EndOffset);
		public int LastOffset => Math.Max(StartOffset, EndOffset);
		public TextRange NormalizedTextRange => new TextRange(FirstOffset, LastOffset);

		public static TextRange FromSpan(int offset, int length) { return new TextRange(offset, offset + length); }

		public bool Contains(TextRange range) { return (range.FirstOffset >= FirstOffset) && (range.LastOffset <= LastOffset); }

		public bool Equals(TextRange other) { return StartOffset == other.StartOffset && EndOffset == other.EndOffset; }
		public override bool Equals(object obj) { return obj is TextRange r && Equals(r); }
		public override int GetHashCode() { return HashCode.Combine(StartOffset, EndOffset); }
		public static bool operator ==(TextRange a, TextRange b) { return a.Equals(b); }
		public static bool operator !=(TextRange a, TextRange b) { return !a.Equals(b); }
	}

	/// <summary>A zero-based line and character position.</summary>
	public struct TextPosition : IEquatable<TextPosition>
	{
		public static readonly TextPosition Zero = new TextPosition(0, 0);

		public TextPosition(int line, int character) : this(line, character, true) { }

		public TextPosition(int line, int character, bool validate)
		{
			if (validate && ((line < 0) || (character < 0)))
				throw new ArgumentOutOfRangeException(line < 0 ? nameof(line) : nameof(character));
			Line = line;
			Character = character;
		}

		public int Line { get; }
		public int Character { get; }
		public bool IsEmpty => (Line < 0) || (Character < 0);

		public bool Equals(TextPosition other) { return Line == other.Line && Character == other.Character; }
		public override bool Equals(object obj) { return obj is TextPosition p && Equals(p); }
		public override int GetHashCode() { return HashCode.Combine(Line, Character); }
		public static bool operator ==(TextPosition a, TextPosition b) { return a.Equals(b); }
		public static bool operator !=(TextPosition a, TextPosition b) { return !a.Equals(b); }
	}

	/// <summary>A range of positions.</summary>
	public struct TextPositionRange
	{
		public TextPositionRange(TextPosition position) : this(position, position) { }

		public TextPositionRange(TextPosition startPosition, TextPosition endPosition)
		{
			StartPosition = startPosition;
			EndPosition = endPosition;
		}

		public TextPositionRange(int startLine, int startCharacter, int endLine, int endCharacter)
			: this(new TextPosition(startLine, startCharacter), new TextPosition(endLine, endCharacter)) { }

		public TextPosition StartPosition { get; }
		public TextPosition EndPosition { get; }
		public bool IsZeroLength => StartPosition == EndPosition;

		public static ITextPositionRangeCollection CreateCollection(TextPositionRange range, bool normalize)
		{
			if (normalize && ((range.EndPosition.Line < range.StartPosition.Line) || ((range.EndPosition.Line == range.StartPosition.Line) && (range.EndPosition.Character < range.StartPosition.Character))))
				range = new TextPositionRange(range.EndPosition, range.StartPosition);
			return new TextPositionRangeCollection(new[] { range });
		}
	}

	public interface ITextPositionRangeCollection : IReadOnlyList<TextPositionRange>
	{
	}

	public class TextPositionRangeCollection : ReadOnlyCollection<TextPositionRange>, ITextPositionRangeCollection
	{
		public TextPositionRangeCollection(IList<TextPositionRange> ranges) : base(ranges) { }
	}

	/// <summary>How an offset moves when text is inserted exactly at it.</summary>
	public enum TextOffsetTrackingMode
	{
		/// <summary>The offset stays before the inserted text.</summary>
		Negative,
		/// <summary>The offset moves past the inserted text.</summary>
		Positive,
	}

	/// <summary>How a range's edges move when text is inserted exactly at them.</summary>
	[Flags]
	public enum TextRangeTrackingModes
	{
		/// <summary>Text inserted at either edge stays outside the range.</summary>
		Default = 0,
		ExpandFirstEdge = 1,
		ExpandLastEdge = 2,
		ExpandBothEdges = 3,
	}

	/// <summary>An offset within a snapshot.</summary>
	public struct TextSnapshotOffset
	{
		public TextSnapshotOffset(ITextSnapshot snapshot, int offset)
		{
			Snapshot = snapshot;
			Offset = offset;
		}

		public ITextSnapshot Snapshot { get; }
		public int Offset { get; }
		public bool IsDeleted => (Snapshot == null) || (Offset < 0) || (Offset > Snapshot.Length);

		public TextSnapshotOffset TranslateTo(ITextSnapshot snapshot, TextOffsetTrackingMode trackingMode)
		{
			return new TextSnapshotOffset(snapshot, TextTranslation.TranslateOffset(Snapshot, snapshot, Offset, trackingMode));
		}

		public static explicit operator int(TextSnapshotOffset snapshotOffset) { return snapshotOffset.Offset; }

		public override int GetHashCode() { return HashCode.Combine(Snapshot, Offset); }
	}

	/// <summary>A range within a snapshot.</summary>
	public struct TextSnapshotRange : IEquatable<TextSnapshotRange>
	{
		public TextSnapshotRange(TextSnapshotOffset snapshotOffset) : this(snapshotOffset.Snapshot, new TextRange(snapshotOffset.Offset)) { }

		public TextSnapshotRange(ITextSnapshot snapshot, int offset) : this(snapshot, new TextRange(offset)) { }

		public TextSnapshotRange(ITextSnapshot snapshot, int startOffset, int endOffset) : this(snapshot, new TextRange(startOffset, endOffset)) { }

		public TextSnapshotRange(ITextSnapshot snapshot, TextRange textRange)
		{
			Snapshot = snapshot;
			TextRange = textRange;
		}

		public ITextSnapshot Snapshot { get; }
		public TextRange TextRange { get; }
		public int StartOffset => TextRange.StartOffset;
		public int EndOffset => TextRange.EndOffset;
public int AbsoluteLength => TextRange.AbsoluteLength;
		public bool IsDeleted => (Snapshot == null) || (TextRange.FirstOffset < 0) || (TextRange.LastOffset > Snapshot.Length);
		public string Text => IsDeleted ? null : Snapshot.GetSubstring(TextRange.NormalizedTextRange);
		public ITextSnapshotLine StartLine => Snapshot.Lines[Snapshot.OffsetToPosition(StartOffset).Line];

		public TextSnapshotRange TranslateTo(ITextSnapshot snapshot, TextRangeTrackingModes trackingModes)
		{
			var first = TextTranslation.TranslateOffset(Snapshot, snapshot, TextRange.FirstOffset, (trackingModes & TextRangeTrackingModes.ExpandFirstEdge) != 0 ? TextOffsetTrackingMode.Negative : TextOffsetTrackingMode.Positive);
			var last = TextTranslation.TranslateOffset(Snapshot, snapshot, TextRange.LastOffset, (trackingModes & TextRangeTrackingModes.ExpandLastEdge) != 0 ? TextOffsetTrackingMode.Positive : TextOffsetTrackingMode.Negative);
			return new TextSnapshotRange(snapshot, first, Math.Max(first, last));
		}

		public static explicit operator TextRange(TextSnapshotRange snapshotRange) { return snapshotRange.TextRange; }

		public bool Equals(TextSnapshotRange other) { return ReferenceEquals(Snapshot, other.Snapshot) && TextRange == other.TextRange; }
		public override bool Equals(object obj) { return obj is TextSnapshotRange r && Equals(r); }
		public override int GetHashCode() { return HashCode.Combine(Snapshot, TextRange); }
		public static bool operator ==(TextSnapshotRange a, TextSnapshotRange b) { return a.Equals(b); }
		public static bool operator !=(TextSnapshotRange a, TextSnapshotRange b) { return !a.Equals(b); }
	}

	/// <summary>Moves offsets between snapshots of one document through the changes between them.</summary>
	internal static class TextTranslation
	{
		public static int TranslateOffset(ITextSnapshot from, ITextSnapshot to, int offset, TextOffsetTrackingMode mode)
		{
			if (ReferenceEquals(from, to) || (from == null) || (to == null))
				return offset;
			var source = from as Implementation.TextSnapshot;
			var target = to as Implementation.TextSnapshot;
			if ((source == null) || (target == null) || !ReferenceEquals(source.Document, target.Document))
				throw new ArgumentException("The snapshots do not belong to the same document.");
			var snapshot = source;
			while (snapshot.Version < target.Version) {
				snapshot = snapshot.Next;
				foreach (var operation in snapshot.Change.Operations)
					offset = Forward(offset, operation.StartOffset, operation.DeletedText.Length, operation.InsertedText.Length, mode);
			}
			while (snapshot.Version > target.Version) {
				var operations = snapshot.Change.Operations;
				for (int index = operations.Count - 1; index >= 0; index--)
					offset = Forward(offset, operations[index].StartOffset, operations[index].InsertedText.Length, operations[index].DeletedText.Length, mode);
				snapshot = snapshot.Previous;
			}
			return offset;
		}

		private static int Forward(int offset, int start, int removed, int added, TextOffsetTrackingMode mode)
		{
			if (offset < start)
				return offset;
			if (offset >= start + removed && (offset > start || removed > 0))
				return offset - removed + added;
			return (mode == TextOffsetTrackingMode.Positive) ? start + added : start;
		}
	}
}
