// Stand-in for the host's language framework: the service registry of a syntax language,
// classification types, range line commenting, indent text and character classes.
namespace QuaneniaSoftware.Text.Implementation
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>A language whose services are registered by type.</summary>
	public class SyntaxLanguage : ISyntaxLanguage
	{
		private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

		public SyntaxLanguage(string key) { }

		public T GetService<T>() where T : class
		{
			return services.TryGetValue(typeof(T), out object service) ? (T)service : null;
		}

		/// <summary>Every distinct registered service that is a <typeparamref name="T"/>.</summary>
		public IEnumerable<T> GetServices<T>() where T : class
		{
			return services.Values.OfType<T>().Distinct().ToList();
		}

		public void RegisterService<T>(T service) where T : class
		{
			if (service == null)
				services.Remove(typeof(T));
			else
				services[typeof(T)] = service;
		}

		public void UnregisterService<T>() where T : class { services.Remove(typeof(T)); }
	}

	public class ClassificationType : IClassificationType
	{
		public ClassificationType(string key, string description) { Key = key; }

		public string Key { get; }
	}

	/// <summary>Comments ranges by wrapping them in start and end delimiters.</summary>
	public class RangeLineCommenter : ILineCommenter
	{
		public string StartDelimiter { get; set; }
		public string EndDelimiter { get; set; }

		public virtual void Comment(ITextSnapshot snapshot, ITextPositionRangeCollection positionRanges, ITextChangeOptions options)
		{
			if ((snapshot == null) || (positionRanges == null))
				return;
			// Later ranges first, so the offsets of earlier ones stay valid.
			foreach (var range in positionRanges.Select(r => ToTextRange(snapshot, r)).OrderByDescending(r => r.FirstOffset)) {
				var document = snapshot.Document;
				var current = new TextSnapshotRange(snapshot, range).TranslateTo(document.CurrentSnapshot, TextRangeTrackingModes.Default);
				document.InsertText(TextChangeTypes.Comment, current.EndOffset, EndDelimiter, options);
				document.InsertText(TextChangeTypes.Comment, current.StartOffset, StartDelimiter, options);
			}
		}

		public virtual void Uncomment(ITextSnapshot snapshot, ITextPositionRangeCollection positionRanges, ITextChangeOptions options)
		{
			if ((snapshot == null) || (positionRanges == null))
				return;
			foreach (var range in positionRanges.Select(r => ToTextRange(snapshot, r)).OrderByDescending(r => r.FirstOffset)) {
				var comment = FindCommentTextRange(new TextSnapshotRange(snapshot, range));
				if (!comment.HasValue)
					continue;
				var document = snapshot.Document;
				var current = new TextSnapshotRange(snapshot, comment.Value).TranslateTo(document.CurrentSnapshot, TextRangeTrackingModes.Default);
				var text = current.Text;
				if (text.EndsWith(EndDelimiter, StringComparison.Ordinal))
					document.ReplaceText(TextChangeTypes.Uncomment, new TextRange(current.EndOffset - EndDelimiter.Length, current.EndOffset), string.Empty, options);
				if (text.StartsWith(StartDelimiter, StringComparison.Ordinal))
					document.ReplaceText(TextChangeTypes.Uncomment, TextRange.FromSpan(current.StartOffset, StartDelimiter.Length), string.Empty, options);
			}
		}

		/// <summary>Returns the range itself, without surrounding white space, when it starts and ends with the delimiters.</summary>
		protected virtual TextRange? FindCommentTextRange(TextSnapshotRange snapshotRange)
		{
			var range = snapshotRange.TextRange.NormalizedTextRange;
			int start = range.StartOffset, end = range.EndOffset;
			while ((start < end) && char.IsWhiteSpace(snapshotRange.Snapshot[start])) start++;
			while ((end > start) && char.IsWhiteSpace(snapshotRange.Snapshot[end - 1])) end--;
			var text = snapshotRange.Snapshot.GetSubstring(new TextRange(start, end));
			if ((text.Length >= StartDelimiter.Length + EndDelimiter.Length) && text.StartsWith(StartDelimiter, StringComparison.Ordinal) && text.EndsWith(EndDelimiter, StringComparison.Ordinal))
				return new TextRange(start, end);
			return null;
		}

		private static TextRange ToTextRange(ITextSnapshot snapshot, TextPositionRange range)
		{
			return new TextRange(snapshot.PositionToOffset(range.StartPosition), snapshot.PositionToOffset(range.EndPosition)).NormalizedTextRange;
		}
	}
}

namespace QuaneniaSoftware.Text.Utility
{
	public static class StringHelper
	{
		/// <summary>Returns white space that indents by <paramref name="amount"/> columns.</summary>
		public static string GetIndentText(bool convertTabsToSpaces, int tabSize, int amount)
		{
			if (amount <= 0)
				return string.Empty;
			if (convertTabsToSpaces || (tabSize <= 0))
				return new string(' ', amount);
			return new string('\t', amount / tabSize) + new string(' ', amount % tabSize);
		}
	}
}

namespace QuaneniaSoftware.Text.RegularExpressions
{
	using System.Collections.Generic;

	/// <summary>A set of characters.</summary>
	public class CharClass
	{
		private readonly HashSet<char> characters = new HashSet<char>();
		private readonly List<System.Func<char, bool>> tests = new List<System.Func<char, bool>>();

		/// <summary>Letters, digits and the underscore.</summary>
		public static CharClass Word {
			get {
				var word = new CharClass();
				word.tests.Add(c => char.IsLetterOrDigit(c) || (c == '_'));
				return word;
			}
		}

		public void Add(char c) { characters.Add(c); }

		public void AddRange(CharClass other)
		{
			characters.UnionWith(other.characters);
			tests.AddRange(other.tests);
		}

		public bool Contains(char c)
		{
			return characters.Contains(c) || tests.Exists(test => test(c));
		}
	}
}
