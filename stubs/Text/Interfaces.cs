// Stand-in for the host's text model: documents, snapshots, lines, readers and text changes.
namespace QuaneniaSoftware.Text
{
	using System.Collections.Generic;
	using System.IO;
	using QuaneniaSoftware.Text.Lexing;
	using QuaneniaSoftware.Text.Parsing;

	public interface ITextDocument
	{
		ITextSnapshot CurrentSnapshot { get; }
		int TabSize { get; set; }
		ITextChange InsertText(TextChangeTypes type, int offset, string text);
		ITextChange InsertText(TextChangeTypes type, int offset, string text, ITextChangeOptions options);
		ITextChange ReplaceText(TextChangeTypes type, TextRange range, string text, ITextChangeOptions options);
	}

	public interface ICodeDocument : ITextDocument
	{
		ISyntaxLanguage Language { get; set; }
		IParseData ParseData { get; }
	}

	public interface ITextSnapshot
	{
		ITextDocument Document { get; }
		int Length { get; }
		char this[int offset] { get; }
		string Text { get; }
		IReadOnlyList<ITextSnapshotLine> Lines { get; }
		string GetSubstring(TextRange range);
		ITextSnapshotReader GetReader(int offset);
		ITextBufferReader GetMergedBufferReader();
		int PositionToOffset(TextPosition position);
		TextPosition OffsetToPosition(int offset);
	}

	public interface ITextSnapshotLine
	{
		int Index { get; }
		int StartOffset { get; }
		/// <summary>The offset just past the line's text, before its line terminator.</summary>
		int EndOffset { get; }
		int Length { get; }
		int IndentAmount { get; }
		int FirstNonWhitespaceCharacterOffset { get; }
	}

	/// <summary>Reads characters from a buffer of text.</summary>
	public interface ITextBufferReader
	{
		int Offset { get; set; }
		int Length { get; }
		TextPosition Position { get; }
		/// <summary>The position of the buffer's first character in the document it was taken from.</summary>
		TextPosition PositionDelta { get; }
		char Peek();
		char Read();
		void Push();
		void Pop();
		string GetSubstring(int offset, int length);
		TextReader AsTextReader();
	}

	/// <summary>Reads the characters and the language's tokens of a snapshot.</summary>
	public interface ITextSnapshotReader
	{
		ITextSnapshot Snapshot { get; }
		ISyntaxLanguage Language { get; }
		int Offset { get; set; }
		ITextSnapshotLine SnapshotLine { get; }
		ITextBufferReader BufferReader { get; }
		bool IsAtSnapshotStart { get; }
		bool IsAtSnapshotEnd { get; }
		bool IsAtTokenStart { get; }
		/// <summary>The token that starts at or contains the offset; at the end of the text, a zero-length token with id -1.</summary>
		IToken Token { get; }
		string TokenText { get; }
		char PeekCharacter();
		char ReadCharacterReverse();
		IToken PeekToken();
		IToken PeekTokenReverse();
		IToken ReadToken();
		IToken ReadTokenReverse();
		bool GoToCurrentTokenStart();
		bool GoToNextToken();
		bool GoToPreviousToken();
		bool GoToNextTokenWithId(params int[] ids);
		bool GoToPreviousTokenWithId(params int[] ids);
	}

	public enum TextChangeTypes
	{
		Custom,
		Typing,
		Enter,
		AutoComplete,
		Comment,
		Uncomment,
		Replace,
	}

	public interface ITextChangeOptions
	{
		bool CheckReadOnly { get; }
		bool RetainSelection { get; }
	}

	public class TextChangeOptions : ITextChangeOptions
	{
		public bool CheckReadOnly { get; set; }
		public bool RetainSelection { get; set; }
	}

	public interface ITextChangeOperation
	{
		int StartOffset { get; }
		string DeletedText { get; }
		string InsertedText { get; }
	}

	public interface ITextChangeRangedOperation : ITextChangeOperation
	{
		TextPosition StartPosition { get; }
	}

	public interface ITextChange
	{
		TextChangeTypes Type { get; }
		object Source { get; }
		bool IsUndo { get; }
		bool IsRedo { get; }
		ITextChangeOptions Options { get; }
		IReadOnlyList<ITextChangeOperation> Operations { get; }
		ITextSnapshot OldSnapshot { get; }
		ITextSnapshot NewSnapshot { get; }
	}

	public interface IClassificationType
	{
		string Key { get; }
	}

	/// <summary>A language: a registry of the services it offers.</summary>
	public interface ISyntaxLanguage
	{
		T GetService<T>() where T : class;
		IEnumerable<T> GetServices<T>() where T : class;
		void RegisterService<T>(T service) where T : class;
		void UnregisterService<T>() where T : class;
	}

	public enum IndentMode
	{
		Smart,
	}

	public interface IIndentProvider
	{
		IndentMode Mode { get; }
		int GetIndentAmount(TextSnapshotOffset snapshotOffset, int defaultAmount);
	}

	public interface ILineCommenter
	{
		void Comment(ITextSnapshot snapshot, ITextPositionRangeCollection positionRanges, ITextChangeOptions options);
		void Uncomment(ITextSnapshot snapshot, ITextPositionRangeCollection positionRanges, ITextChangeOptions options);
	}

	public interface ICodeBlockFinder
	{
		TextSnapshotRange? Find(TextSnapshotRange snapshotRange);
	}
}
