// Stand-in for the host's text model: a code document with immutable snapshots, each change keeping
// the snapshot before and after it, and a parse with the language's parser after every change.
namespace QuaneniaSoftware.Text.Implementation
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using QuaneniaSoftware.Text.Lexing;
	using QuaneniaSoftware.Text.Parsing;

	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(ITextChange change) { Change = change; }
		public ITextChange Change { get; }
	}

	public class CodeDocument : ICodeDocument
	{
		private TextSnapshot currentSnapshot;
		private ISyntaxLanguage language;

		public CodeDocument() : this(string.Empty) { }

		public CodeDocument(string text)
		{
			TabSize = 4;
			currentSnapshot = new TextSnapshot(this, 0, text ?? string.Empty, null, null);
		}

		public event EventHandler<TextChangedEventArgs> TextChanged;

		public ITextSnapshot CurrentSnapshot => currentSnapshot;
		public bool IsReadOnly { get; set; }
		public int TabSize { get; set; }
		public bool AutoConvertTabsToSpaces { get; set; }
		public IParseData ParseData { get; private set; }

		public ISyntaxLanguage Language {
			get { return language; }
			set {
				language = value;
				currentSnapshot.ClearTokens();
				Parse();
			}
		}

		public ITextChange InsertText(TextChangeTypes type, int offset, string text) { return InsertText(type, offset, text, null); }

		public ITextChange InsertText(TextChangeTypes type, int offset, string text, ITextChangeOptions options)
		{
			return ReplaceText(type, new TextRange(offset), text, options);
		}

		public ITextChange ReplaceText(TextChangeTypes type, TextRange range, string text, ITextChangeOptions options)
		{
			return ApplyChange(type, range, text, options, null);
		}

		public void SetText(string text)
		{
			ApplyChange(TextChangeTypes.Replace, new TextRange(0, currentSnapshot.Length), text, null, null);
		}

		/// <summary>Replaces a range of the current text, makes the next snapshot and parses it.</summary>
		public ITextChange ApplyChange(TextChangeTypes type, TextRange range, string text, ITextChangeOptions options, object source)
		{
			if ((options != null) && options.CheckReadOnly && IsReadOnly)
				return null;
			range = range.NormalizedTextRange;
			var old = currentSnapshot;
			var operation = new TextChangeOperation(range.StartOffset, old.OffsetToPosition(range.StartOffset), old.GetSubstring(range), text ?? string.Empty);
			var change = new TextChange(type, source, options, new[] { operation }, old);
			var newText = old.Text.Substring(0, range.StartOffset) + operation.InsertedText + old.Text.Substring(range.EndOffset);
			currentSnapshot = new TextSnapshot(this, old.Version + 1, newText, old, change);
			old.Next = currentSnapshot;
			change.NewSnapshot = currentSnapshot;
			Parse();
			TextChanged?.Invoke(this, new TextChangedEventArgs(change));
			return change;
		}

		private void Parse()
		{
			var parser = (language != null) ? language.GetService<IParser>() : null;
			if (parser == null) {
				ParseData = null;
				return;
			}
			var snapshot = currentSnapshot;
			ParseData = parser.Parse(new ParseRequest(ParseRequest.GetParseHashKey(this), snapshot.GetMergedBufferReader(), language, snapshot));
		}
	}

	public class TextChangeOperation : ITextChangeRangedOperation
	{
		public TextChangeOperation(int startOffset, TextPosition startPosition, string deletedText, string insertedText)
		{
			StartOffset = startOffset;
			StartPosition = startPosition;
			DeletedText = deletedText;
			InsertedText = insertedText;
		}

		public int StartOffset { get; }
		public TextPosition StartPosition { get; }
		public string DeletedText { get; }
		public string InsertedText { get; }
	}

	public class TextChange : ITextChange
	{
		public TextChange(TextChangeTypes type, object source, ITextChangeOptions options, IReadOnlyList<ITextChangeOperation> operations, ITextSnapshot oldSnapshot)
		{
			Type = type;
			Source = source;
			Options = options;
			Operations = operations;
			OldSnapshot = oldSnapshot;
		}

		public TextChangeTypes Type { get; }
		public object Source { get; }
		public bool IsUndo { get; set; }
		public bool IsRedo { get; set; }
		public ITextChangeOptions Options { get; }
		public IReadOnlyList<ITextChangeOperation> Operations { get; }
		public ITextSnapshot OldSnapshot { get; }
		public ITextSnapshot NewSnapshot { get; internal set; }
	}

	public class TextSnapshot : ITextSnapshot
	{
		private readonly string text;
		private List<ITextSnapshotLine> lines;
		private IList<IToken> tokens;

		internal TextSnapshot(CodeDocument document, int version, string text, TextSnapshot previous, TextChange change)
		{
			Document = document;
			Version = version;
			this.text = text;
			Previous = previous;
			Change = change;
		}

		public ITextDocument Document { get; }
		public int Version { get; }
		public int Length => text.Length;
		public char this[int offset] => text[offset];
		public string Text => text;
		internal TextSnapshot Previous { get; }
		internal TextSnapshot Next { get; set; }
		internal TextChange Change { get; }

		public IReadOnlyList<ITextSnapshotLine> Lines {
			get {
				if (lines == null) {
					var list = new List<ITextSnapshotLine>();
					int start = 0;
					for (int index = 0; index <= text.Length; index++) {
						if (index == text.Length) {
							list.Add(new TextSnapshotLine(this, list.Count, start, index));
						}
						else if ((text[index] == '\r') || (text[index] == '\n')) {
							list.Add(new TextSnapshotLine(this, list.Count, start, index));
							if ((text[index] == '\r') && (index + 1 < text.Length) && (text[index + 1] == '\n'))
								index++;
							start = index + 1;
						}
					}
					lines = list;
				}
				return lines;
			}
		}

		/// <summary>The tokens of the document language's lexer, ending with a zero-length token with id -1.</summary>
		internal IList<IToken> Tokens {
			get {
				if (tokens == null) {
					var language = (Document as ICodeDocument)?.Language;
					var lexer = (language != null) ? language.GetService<ILexer>() : null;
					tokens = (lexer != null) ? lexer.GetTokens(GetMergedBufferReader()) : new List<IToken>();
				}
				return tokens;
			}
		}

		/// <summary>Drops the tokens, so that the next read lexes with the document's language as it is then.</summary>
		internal void ClearTokens() { tokens = null; }

		public string GetSubstring(TextRange range) { return text.Substring(range.FirstOffset, range.AbsoluteLength); }

		public ITextSnapshotReader GetReader(int offset) { return new TextSnapshotReader(this, offset); }

		public ITextBufferReader GetMergedBufferReader() { return new StringBufferReader(this); }

		public TextPosition OffsetToPosition(int offset)
		{
			offset = Math.Max(0, Math.Min(offset, text.Length));
			var all = Lines;
			int low = 0, high = all.Count - 1;
			while (low < high) {
				int middle = (low + high + 1) / 2;
				if (all[middle].StartOffset <= offset) low = middle; else high = middle - 1;
			}
			return new TextPosition(low, offset - all[low].StartOffset);
		}

		public int PositionToOffset(TextPosition position)
		{
			var all = Lines;
			if (position.Line < 0) return 0;
			if (position.Line >= all.Count) return text.Length;
			var line = all[position.Line];
			return Math.Min(line.StartOffset + Math.Max(0, position.Character), line.EndOffset);
		}

	}

	public class TextSnapshotLine : ITextSnapshotLine
	{
		internal TextSnapshotLine(TextSnapshot snapshot, int index, int startOffset, int endOffset)
		{
			Snapshot = snapshot;
			Index = index;
			StartOffset = startOffset;
			EndOffset = endOffset;
		}

		public ITextSnapshot Snapshot { get; }
		public int Index { get; }
		public int StartOffset { get; }
		public int EndOffset { get; }
		public int Length => EndOffset - StartOffset;

		public int FirstNonWhitespaceCharacterOffset {
			get {
				int offset = StartOffset;
				while ((offset < EndOffset) && char.IsWhiteSpace(Snapshot[offset]))
					offset++;
				return offset;
			}
		}

		/// <summary>The width of the leading white space, with tabs counted to the next tab stop.</summary>
		public int IndentAmount {
			get {
				int tabSize = Math.Max(1, Snapshot.Document.TabSize);
				int amount = 0;
				for (int offset = StartOffset; offset < EndOffset; offset++) {
					char c = Snapshot[offset];
					if (c == '\t') amount += tabSize - (amount % tabSize);
					else if (char.IsWhiteSpace(c)) amount++;
					else break;
				}
				return amount;
			}
		}
	}

	/// <summary>Reads the text of a snapshot, whose lines give the positions.</summary>
	public class StringBufferReader : ITextBufferReader
	{
		private readonly TextSnapshot snapshot;
		private readonly string text;
		private readonly Stack<int> saved = new Stack<int>();
		private int offset;

		public StringBufferReader(TextSnapshot snapshot)
		{
			this.snapshot = snapshot;
			text = snapshot.Text;
		}

		public int Offset {
			get { return offset; }
			set { offset = Math.Max(0, Math.Min(value, text.Length)); }
		}

		public int Length => text.Length;
		public bool IsAtEnd => offset >= text.Length;
		public TextPosition PositionDelta => TextPosition.Zero;
		public TextPosition Position => snapshot.OffsetToPosition(offset);

		public char Peek() { return IsAtEnd ? '\0' : text[offset]; }

		public char Read() { return IsAtEnd ? '\0' : text[offset++]; }

		public void Push() { saved.Push(offset); }

		public void Pop() { offset = saved.Pop(); }

		public string GetSubstring(int offset, int length) { return text.Substring(offset, length); }

		/// <summary>Returns a reader over the text from the current offset to the end.</summary>
		public TextReader AsTextReader() { return new StringReader(text.Substring(offset)); }
	}

	public class TextSnapshotReader : ITextSnapshotReader
	{
		private readonly TextSnapshot snapshot;
		private int offset;
		private int index;

		public TextSnapshotReader(TextSnapshot snapshot, int offset)
		{
			this.snapshot = snapshot;
			Offset = offset;
		}

		public ITextSnapshot Snapshot => snapshot;
		public ISyntaxLanguage Language => (snapshot.Document as ICodeDocument)?.Language;

		/// <summary>Setting the offset moves to the token that contains it; token moves also reach zero-length tokens.</summary>
		public int Offset {
			get { return offset; }
			set {
				offset = Math.Max(0, Math.Min(value, snapshot.Length));
				index = IndexAt(offset);
			}
		}

		public ITextSnapshotLine SnapshotLine => snapshot.Lines[snapshot.OffsetToPosition(offset).Line];

		public ITextBufferReader BufferReader {
			get {
				var reader = snapshot.GetMergedBufferReader();
				reader.Offset = offset;
				return reader;
			}
		}

		public bool IsAtSnapshotStart => offset == 0;
		public bool IsAtSnapshotEnd => offset == snapshot.Length;
		public bool IsAtTokenStart => (Token != null) && (Token.StartOffset == offset);
		public IToken Token => TokenAt(index);
		public string TokenText => (Token != null) ? snapshot.GetSubstring(Token.TextRange) : null;

		private IList<IToken> Tokens => snapshot.Tokens;

		private IToken TokenAt(int at) { return ((at >= 0) && (at < Tokens.Count)) ? Tokens[at] : null; }

		/// <summary>The index of the token that contains the offset; the end token at the end of the text.</summary>
		private int IndexAt(int at)
		{
			var tokens = Tokens;
			int low = 0, high = tokens.Count - 1;
			while (low <= high) {
				int middle = (low + high) / 2;
				var token = tokens[middle];
				if (at < token.StartOffset) high = middle - 1;
				else if (at >= token.EndOffset) low = middle + 1;
				else return middle;
			}
			return ((tokens.Count > 0) && (at == tokens[tokens.Count - 1].StartOffset)) ? tokens.Count - 1 : -1;
		}

		private bool MoveTo(int at)
		{
			var token = TokenAt(at);
			if (token == null)
				return false;
			index = at;
			offset = token.StartOffset;
			return true;
		}

		public char PeekCharacter() { return (offset < snapshot.Length) ? snapshot[offset] : '\0'; }


		public char ReadCharacterReverse()
		{
			if (offset <= 0)
				return '\0';
			Offset = offset - 1;
			return snapshot[offset];
		}

		public IToken PeekToken() { return Token; }

		public IToken PeekTokenReverse() { return ((Token != null) && (offset > Token.StartOffset)) ? Token : TokenAt(index - 1); }

		public IToken ReadToken()
		{
			var token = Token;
			if ((token == null) || (index == Tokens.Count - 1))
				return null;
			MoveTo(index + 1);
			return token;
		}

		public IToken ReadTokenReverse()
		{
			var token = PeekTokenReverse();
			if (token != null)
				MoveTo((token == Token) ? index : index - 1);
			return token;
		}

		public bool GoToCurrentTokenStart() { return MoveTo(index); }

		public bool GoToNextToken() { return (index >= 0) && MoveTo(index + 1); }

		public bool GoToPreviousToken() { return (index > 0) && MoveTo(index - 1); }

		public bool GoToNextTokenWithId(params int[] ids)
		{
			if (index < 0)
				return false;
			for (int next = index + 1; next < Tokens.Count; next++) {
				if (Array.IndexOf(ids, Tokens[next].Id) >= 0)
					return MoveTo(next);
			}
			return false;
		}

		public bool GoToPreviousTokenWithId(params int[] ids)
		{
			for (int previous = index - 1; previous >= 0; previous--) {
				if (Array.IndexOf(ids, Tokens[previous].Id) >= 0)
					return MoveTo(previous);
			}
			return false;
		}
	}
}
