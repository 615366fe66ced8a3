// Stand-in for the host's lexing and parsing framework: tokens, lexers, AST nodes, parse requests,
// parse data and errors.
namespace QuaneniaSoftware.Text.Lexing
{
	using System.Collections.Generic;

	public interface IToken
	{
		int Id { get; }
		int LexicalStateId { get; }
		int StartOffset { get; }
		int EndOffset { get; }
		int Length { get; }
		TextRange TextRange { get; }
		TextPosition StartPosition { get; }
		TextPosition EndPosition { get; }
		TextPositionRange PositionRange { get; }
		IClassificationType ClassificationType { get; }
	}

	public interface ILexer
	{
		/// <summary>
		/// Returns the tokens of the text from the reader's offset to its end, covering every
		/// character, followed by a zero-length token with id -1 in the lexical state reached at the end.
		/// </summary>
		IList<IToken> GetTokens(ITextBufferReader reader);
	}
}

namespace QuaneniaSoftware.Text.Lexing.Implementation
{
	using System;

	public class Token : IToken
	{
		public Token(int id, int lexicalStateId, int startOffset, int endOffset, TextPosition startPosition, TextPosition endPosition, IClassificationType classificationType)
		{
			Id = id;
			LexicalStateId = lexicalStateId;
			StartOffset = startOffset;
			EndOffset = endOffset;
			StartPosition = startPosition;
			EndPosition = endPosition;
			ClassificationType = classificationType;
		}

		public int Id { get; }
		public int LexicalStateId { get; }
		public int StartOffset { get; }
		public int EndOffset { get; }
		public int Length => EndOffset - StartOffset;
		public TextRange TextRange => new TextRange(StartOffset, EndOffset);
		public TextPosition StartPosition { get; }
		public TextPosition EndPosition { get; }
		public TextPositionRange PositionRange => new TextPositionRange(StartPosition, EndPosition);
		public IClassificationType ClassificationType { get; }
	}

	public abstract class LexicalStateIdProviderBase
	{
		public abstract Int32 MinId { get; }
		public abstract Int32 MaxId { get; }
		public abstract Boolean ContainsId(Int32 id);
		public abstract String GetDescription(Int32 id);
		public abstract String GetKey(Int32 id);
	}
}

namespace QuaneniaSoftware.Text.Parsing
{
	using System.Collections.Generic;

	public interface IAstNode
	{
		int Id { get; }
		string Value { get; }
		int? StartOffset { get; set; }
		int? EndOffset { get; set; }
		IAstNode Parent { get; }
		IList<IAstNode> Children { get; }
		bool HasChildren { get; }
		/// <summary>The child whose range holds the offset (start inclusive, end exclusive).</summary>
		IAstNode FindChildNode(int offset);
		/// <summary>The innermost descendant whose range holds the offset.</summary>
		IAstNode FindDescendantNode(int offset);
	}

	public interface IParseData
	{
	}

	public enum ParseErrorLevel
	{
		Error,
	}

	public interface IParseError
	{
		string Description { get; }
		TextPositionRange PositionRange { get; }
	}

	public interface IParseRequest
	{
		ITextBufferReader TextBufferReader { get; }
		ISyntaxLanguage Language { get; }
		ITextSnapshot Snapshot { get; }
	}

	public class ParseRequest : IParseRequest
	{
		public ParseRequest(string parseHashKey, ITextBufferReader textBufferReader, ISyntaxLanguage language, ITextSnapshot snapshot)
		{
			TextBufferReader = textBufferReader;
			Language = language;
			Snapshot = snapshot;
		}

		public ITextBufferReader TextBufferReader { get; }
		public ISyntaxLanguage Language { get; }
		public ITextSnapshot Snapshot { get; }

		public static string GetParseHashKey(ITextDocument document)
		{
			return "Document" + System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(document);
		}
	}

	public interface IParser
	{
		IParseData Parse(IParseRequest request);
	}
}

namespace QuaneniaSoftware.Text.Parsing.Implementation
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	public class ParseError : IParseError
	{
		public ParseError(ParseErrorLevel level, string description, TextPositionRange positionRange)
		{
			Description = description;
			PositionRange = positionRange;
		}

		public string Description { get; }
		public TextPositionRange PositionRange { get; }
	}

	public interface IParseRequestDispatcher
	{
		void WaitForParse(string parseHashKey);
	}

	/// <summary>The stand-in parses on the caller's thread, so there is no dispatcher.</summary>
	public static class AmbientParseRequestDispatcherProvider
	{
		public static IParseRequestDispatcher Dispatcher { get; set; }
	}

	public abstract class AstNodeBase : IAstNode
	{
		public abstract int Id { get; }
		public string Value { get; set; }
		public int? StartOffset { get; set; }
		public int? EndOffset { get; set; }
		public IAstNode Parent { get; set; }
		public IList<IAstNode> Children => Enumerate().ToList();
		public bool HasChildren => GetChildrenEnumerator().MoveNext();

		protected virtual IEnumerator<IAstNode> GetChildrenEnumerator() { return Enumerable.Empty<IAstNode>().GetEnumerator(); }

		private IEnumerable<IAstNode> Enumerate()
		{
			var enumerator = GetChildrenEnumerator();
			while (enumerator.MoveNext())
				yield return enumerator.Current;
		}

		public IAstNode FindChildNode(int offset)
		{
			return Enumerate().FirstOrDefault(child => child.StartOffset.HasValue && child.EndOffset.HasValue && (child.StartOffset.Value <= offset) && (offset < child.EndOffset.Value));
		}

		public IAstNode FindDescendantNode(int offset)
		{
			IAstNode result = null;
			for (var child = FindChildNode(offset); child != null; child = child.FindChildNode(offset))
				result = child;
			return result;
		}
	}

	/// <summary>A node of the parsing framework's own: a matched token, or a labelled group of matches.</summary>
	public class AstNode : AstNodeBase
	{
		private readonly int id;
		private readonly List<IAstNode> children = new List<IAstNode>();

		public AstNode(int id) { this.id = id; }

		public override int Id => id;

		public void AddChild(IAstNode node) { children.Add(node); }

		protected override IEnumerator<IAstNode> GetChildrenEnumerator() { return children.Where(c => c != null).GetEnumerator(); }
	}

	public abstract class AstNodeIdProviderBase
	{
		public abstract Int32 MinId { get; }
		public abstract Int32 MaxId { get; }
		public abstract Boolean ContainsId(Int32 id);
		public abstract String GetDescription(Int32 id);
		public abstract String GetKey(Int32 id);
	}
}
