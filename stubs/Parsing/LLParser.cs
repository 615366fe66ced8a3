// Stand-in for the host's LL parsing framework: a plain recursive-descent runtime that runs a
// grammar of terminals, non-terminals and productions (sequence, alternatives, optional,
// repetition, labels), with actions, guards and error handlers, and builds the AST.
namespace QuaneniaSoftware.Text.Parsing.LLParser
{
	using System.Collections.Generic;
	using QuaneniaSoftware.Text.Lexing;

	public interface ITokenReader
	{
		/// <summary>The token consumed last.</summary>
		IToken Token { get; }
		/// <summary>The next token to consume; a zero-length token with id -1 at the end.</summary>
		IToken LookAheadToken { get; }
		/// <summary>The offset of the look-ahead token.</summary>
		int Offset { get; }
		/// <summary>Returns the look-ahead token <paramref name="count"/> tokens on (1 is <see cref="LookAheadToken"/>).</summary>
		IToken GetLookAheadToken(int count);
		bool Advance();
		/// <summary>Skips tokens until the look-ahead token has one of the ids; false at the end.</summary>
		bool AdvanceTo(params int[] ids);
		string GetTokenText(IToken token);
		TextPosition OffsetToPosition(int offset);
	}

	public interface IAstNodeMatch
	{
		string Label { get; set; }
		IAstNode Node { get; }
	}

	public interface IAstNodeBuilder
	{
		IAstNode RootNode { get; }
		/// <summary>The matches of the production being parsed; a production that builds a node has that node first.</summary>
		IList<IAstNodeMatch> Matches { get; }
	}

	public interface IParserErrorResult
	{
	}

	public static class ParserErrorResults
	{
		/// <summary>Report the expected item as missing and go on.</summary>
		public static readonly IParserErrorResult Continue = new Result();
		/// <summary>Go on without reporting; the handler has reported what it needed to.</summary>
		public static readonly IParserErrorResult NoReport = new Result();

		private sealed class Result : IParserErrorResult { }
	}

	public interface IParserState
	{
		ITokenReader TokenReader { get; }
		IAstNodeBuilder AstNodeBuilder { get; }
		object CustomData { get; set; }
		ITextSnapshot Snapshot { get; }
		IEnumerable<IParseError> ParseErrors { get; }
		int[] UntargetableParseErrorTokenIds { get; set; }
		void ReportError(IParseError error);
	}

	public interface ILLParseData : IParseData
	{
		IAstNode Ast { get; }
		IList<IParseError> Errors { get; }
		ITextSnapshot Snapshot { get; }
	}
}

namespace QuaneniaSoftware.Text.Parsing.LLParser.Implementation
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using QuaneniaSoftware.Products.Text.LLParser;
	using QuaneniaSoftware.Text.Lexing;
	using QuaneniaSoftware.Text.Parsing.Implementation;

	/// <summary>The parser's token input over a lexer's tokens.</summary>
	public class TokenReader : ITokenReader
	{
		private readonly ITextBufferReader reader;
		private readonly IList<IToken> tokens;
		private int index;

		public TokenReader(ITextBufferReader reader, ILexer lexer)
		{
			this.reader = reader;
			tokens = lexer.GetTokens(reader);
		}

		public IToken Token { get; private set; }
		public IToken LookAheadToken => tokens[index];
		public int Offset => LookAheadToken.StartOffset;
		public bool IsAtEnd => index >= tokens.Count - 1;

		public IToken GetLookAheadToken(int count) { return tokens[Math.Min(index + Math.Max(1, count) - 1, tokens.Count - 1)]; }

		public bool Advance()
		{
			if (IsAtEnd)
				return false;
			Token = tokens[index++];
			return true;
		}

		public bool AdvanceTo(params int[] ids)
		{
			while (!IsAtEnd) {
				if (Array.IndexOf(ids, LookAheadToken.Id) >= 0)
					return true;
				Advance();
			}
			return false;
		}

		public string GetTokenText(IToken token) { return reader.GetSubstring(token.StartOffset, token.Length); }

		public TextPosition OffsetToPosition(int offset)
		{
			reader.Push();
			try {
				reader.Offset = offset;
				var position = reader.Position;
				return new TextPosition(position.Line + reader.PositionDelta.Line, position.Character + (position.Line == 0 ? reader.PositionDelta.Character : 0));
			}
			finally {
				reader.Pop();
			}
		}
	}

	public class AstNodeMatch : IAstNodeMatch
	{
		public AstNodeMatch(string label, IAstNode node)
		{
			Label = label;
			Node = node;
		}

		public string Label { get; set; }
		public IAstNode Node { get; }
	}

	public class AstNodeBuilder : IAstNodeBuilder
	{
		private readonly Stack<List<IAstNodeMatch>> scopes = new Stack<List<IAstNodeMatch>>();

		public IAstNode RootNode { get; internal set; }
		public IList<IAstNodeMatch> Matches => (scopes.Count > 0) ? scopes.Peek() : null;

		internal void OpenScope() { scopes.Push(new List<IAstNodeMatch>()); }

		internal List<IAstNodeMatch> CloseScope() { return scopes.Pop(); }
	}

	public class ParserState : IParserState
	{
		private readonly List<IParseError> errors = new List<IParseError>();

		public ParserState(IParseRequest request, ITokenReader tokenReader)
		{
			Request = request;
			TokenReader = tokenReader;
			AstNodeBuilder = new AstNodeBuilder();
		}

		public IParseRequest Request { get; }
		public ITokenReader TokenReader { get; }
		public IAstNodeBuilder AstNodeBuilder { get; }
		public object CustomData { get; set; }
		public ITextSnapshot Snapshot => Request.Snapshot;
		public IEnumerable<IParseError> ParseErrors => errors;
		public int[] UntargetableParseErrorTokenIds { get; set; }

		public void ReportError(IParseError error) { errors.Add(error); }
	}

	/// <summary>An item of a production.</summary>
	public abstract class Term
	{
		private HashSet<int> first;
		private bool? nullable;

		public static Term operator +(Term left, Term right) { return new SequenceTerm(Parts<SequenceTerm>(left).Concat(Parts<SequenceTerm>(right))); }

		public static Term operator |(Term left, Term right) { return new AlternationTerm(Parts<AlternationTerm>(left).Concat(Parts<AlternationTerm>(right))); }

		public Term this[string label] => Decorate(d => d.Label = label);

		public Term Optional() { return new QuantifierTerm(this, 1); }

		public Term ZeroOrMore() { return new QuantifierTerm(this, int.MaxValue); }

		/// <summary>Runs the action after this item has matched.</summary>
		public Term OnComplete(Action<IParserState> action) { return Decorate(d => d.CompleteActions.Add(action)); }

		/// <summary>Calls the handler when this item is required but the look-ahead token can't start it.</summary>
		public Term OnError(Func<IParserState, IParserErrorResult> handler) { return Decorate(d => d.ErrorHandler = handler); }

		/// <summary>Takes this item, where it is optional or one of several, only when the guard also allows it.</summary>
		public Term When(Func<IParserState, bool> guard) { return Decorate(d => d.Guard = guard); }

		internal virtual string ExpectedText => null;

		internal bool IsNullable(HashSet<Term> visiting)
		{
			if (nullable == null) {
				if (!visiting.Add(this)) return false;
				nullable = ComputeNullable(visiting);
				visiting.Remove(this);
			}
			return nullable.Value;
		}

		internal HashSet<int> First(HashSet<Term> visiting)
		{
			if (first == null) {
				if (!visiting.Add(this)) return new HashSet<int>();
				var set = new HashSet<int>();
				AddFirst(set, visiting);
				visiting.Remove(this);
				first = set;
			}
			return first;
		}

		protected abstract bool ComputeNullable(HashSet<Term> visiting);
		protected abstract void AddFirst(HashSet<int> set, HashSet<Term> visiting);
		internal abstract void Parse(LLParserEngine engine);

		private DecoratedTerm Decorate(Action<DecoratedTerm> change)
		{
			var copy = (this is DecoratedTerm d) ? d.Clone() : new DecoratedTerm(this);
			change(copy);
			return copy;
		}

		private static IEnumerable<Term> Parts<T>(Term term) where T : Term
		{
			if (term is T) {
				if (term is SequenceTerm sequence) return sequence.Items;
				if (term is AlternationTerm alternation) return alternation.Items;
			}
			return new[] { term };
		}
	}

	public class Terminal : Term
	{
		public Terminal(int id, string key)
		{
			Id = id;
			Key = key;
		}

		public int Id { get; }
		public string Key { get; }
		/// <summary>The text that names this terminal in an error message.</summary>
		public string ErrorAlias { get; set; }

		internal override string ExpectedText => ErrorAlias ?? Key;
		protected override bool ComputeNullable(HashSet<Term> visiting) { return false; }
		protected override void AddFirst(HashSet<int> set, HashSet<Term> visiting) { set.Add(Id); }
		internal override void Parse(LLParserEngine engine) { engine.Match(this); }
	}

	public class NonTerminal : Term
	{
		/// <param name="key">The name of the non-terminal.</param>
		/// <param name="createNode">Creates the AST node that the non-terminal builds, or <see langword="null"/> for one that hands its matches on.</param>
		public NonTerminal(string key, Func<IAstNode> createNode = null)
		{
			Key = key;
			CreateNode = createNode;
		}

		public string Key { get; }
		public Func<IAstNode> CreateNode { get; }
		public Term Production { get; set; }
		/// <summary>Runs when the non-terminal starts, after its node is created.</summary>
		public Action<IParserState> InitializeAction { get; set; }
		/// <summary>Run in order when the production has been parsed, while its matches are current.</summary>
		public IList<Action<IParserState>> CompleteActions { get; } = new List<Action<IParserState>>();

		internal override string ExpectedText => Key;
		protected override bool ComputeNullable(HashSet<Term> visiting) { return Production.IsNullable(visiting); }
		protected override void AddFirst(HashSet<int> set, HashSet<Term> visiting) { set.UnionWith(Production.First(visiting)); }
		internal override void Parse(LLParserEngine engine) { engine.Parse(this); }
	}

	/// <summary>Matches nothing; used for an alternative that only runs actions.</summary>
	public class EmptyTerm : Term
	{
		protected override bool ComputeNullable(HashSet<Term> visiting) { return true; }
		protected override void AddFirst(HashSet<int> set, HashSet<Term> visiting) { }
		internal override void Parse(LLParserEngine engine) { }
	}

	internal class SequenceTerm : Term
	{
		public SequenceTerm(IEnumerable<Term> items) { Items = items.ToList(); }

		public List<Term> Items { get; }

		internal override string ExpectedText => Items[0].ExpectedText;
		protected override bool ComputeNullable(HashSet<Term> visiting) { return Items.All(i => i.IsNullable(visiting)); }

		protected override void AddFirst(HashSet<int> set, HashSet<Term> visiting)
		{
			foreach (var item in Items) {
				set.UnionWith(item.First(visiting));
				if (!item.IsNullable(new HashSet<Term>())) break;
			}
		}

		internal override void Parse(LLParserEngine engine)
		{
			foreach (var item in Items) {
				if (engine.CanStart(item) || item.IsNullable(new HashSet<Term>()))
					item.Parse(engine);
				else
					engine.ReportMissing(item);
			}
		}
	}

	internal class AlternationTerm : Term
	{
		public AlternationTerm(IEnumerable<Term> items) { Items = items.ToList(); }

		public List<Term> Items { get; }

		internal override string ExpectedText => Items[0].ExpectedText;
		protected override bool ComputeNullable(HashSet<Term> visiting) { return Items.Any(i => i.IsNullable(visiting)); }
		protected override void AddFirst(HashSet<int> set, HashSet<Term> visiting) { foreach (var item in Items) set.UnionWith(item.First(visiting)); }

		internal override void Parse(LLParserEngine engine)
		{
			var chosen = engine.TakeChoice(this) ?? Items.FirstOrDefault(i => i.IsNullable(new HashSet<Term>()));
			if (chosen != null)
				chosen.Parse(engine);
			else
				engine.ReportMissing(this);
		}
	}

	internal class QuantifierTerm : Term
	{
		public QuantifierTerm(Term item, int maximum)
		{
			Item = item;
			Maximum = maximum;
		}

		public Term Item { get; }
		public int Maximum { get; }

		internal override string ExpectedText => Item.ExpectedText;
		protected override bool ComputeNullable(HashSet<Term> visiting) { return true; }
		protected override void AddFirst(HashSet<int> set, HashSet<Term> visiting) { set.UnionWith(Item.First(visiting)); }

		internal override void Parse(LLParserEngine engine)
		{
			int count = 0;
			while (count < Maximum) {
				int offset = engine.State.TokenReader.Offset;
				if (!engine.CanStart(Item))
					break;
				Item.Parse(engine);
				count++;
				if (engine.State.TokenReader.Offset == offset)
					break;
			}
		}
	}

	internal class DecoratedTerm : Term
	{
		public DecoratedTerm(Term inner) { Inner = inner; }

		public Term Inner { get; }
		public string Label { get; set; }
		public List<Action<IParserState>> CompleteActions { get; private set; } = new List<Action<IParserState>>();
		public Func<IParserState, IParserErrorResult> ErrorHandler { get; set; }
		public Func<IParserState, bool> Guard { get; set; }

		public DecoratedTerm Clone()
		{
			var copy = (DecoratedTerm)MemberwiseClone();
			copy.CompleteActions = new List<Action<IParserState>>(CompleteActions);
			return copy;
		}

		internal override string ExpectedText => Inner.ExpectedText;
		protected override bool ComputeNullable(HashSet<Term> visiting) { return Inner.IsNullable(visiting); }
		protected override void AddFirst(HashSet<int> set, HashSet<Term> visiting) { set.UnionWith(Inner.First(visiting)); }
		internal override void Parse(LLParserEngine engine) { engine.Parse(this); }
	}

	/// <summary>Runs a grammar over a parser state.</summary>
	public class LLParserEngine
	{
		private readonly Dictionary<AlternationTerm, KeyValuePair<int, Term>> choices = new Dictionary<AlternationTerm, KeyValuePair<int, Term>>();

		public LLParserEngine(ParserState state) { State = state; }

		public ParserState State { get; }
		private AstNodeBuilder Builder => (AstNodeBuilder)State.AstNodeBuilder;

		/// <summary>Whether the look-ahead token can start the item and the item's guards, asked once, allow it.</summary>
		internal bool CanStart(Term term)
		{
			if (!term.First(new HashSet<Term>()).Contains(State.TokenReader.LookAheadToken.Id))
				return false;
			var inner = term;
			for (var decorated = term as DecoratedTerm; decorated != null; decorated = decorated.Inner as DecoratedTerm) {
				if ((decorated.Guard != null) && !decorated.Guard(State))
					return false;
				inner = decorated.Inner;
			}
			if (inner is AlternationTerm alternation) {
				// The choice is kept, so that parsing the alternatives doesn't ask their guards again.
				var choice = alternation.Items.FirstOrDefault(CanStart);
				choices[alternation] = new KeyValuePair<int, Term>(State.TokenReader.Offset, choice);
				return choice != null;
			}
			return true;
		}

		/// <summary>Returns the alternative that <see cref="CanStart"/> chose at the current offset, if it did.</summary>
		internal Term TakeChoice(AlternationTerm alternation)
		{
			if (choices.TryGetValue(alternation, out var choice) && (choice.Key == State.TokenReader.Offset)) {
				choices.Remove(alternation);
				return choice.Value;
			}
			return alternation.Items.FirstOrDefault(CanStart);
		}

		internal void Match(Terminal terminal)
		{
			var reader = State.TokenReader;
			var token = reader.LookAheadToken;
			if (token.Id != terminal.Id) {
				ReportMissing(terminal);
				return;
			}
			reader.Advance();
			var node = new AstNode(token.Id) { Value = reader.GetTokenText(token), StartOffset = token.StartOffset, EndOffset = token.EndOffset };
			Builder.Matches.Add(new AstNodeMatch(null, node));
		}

		internal void Parse(NonTerminal nonTerminal)
		{
			Builder.OpenScope();
			IAstNode node = (nonTerminal.CreateNode != null) ? nonTerminal.CreateNode() : null;
			if (node != null) {
				Builder.Matches.Add(new AstNodeMatch(null, node));
				if (Builder.RootNode == null)
					Builder.RootNode = node;
			}
			nonTerminal.InitializeAction?.Invoke(State);
			nonTerminal.Production.Parse(this);
			foreach (var action in nonTerminal.CompleteActions)
				action(State);
			var matches = Builder.CloseScope();
			if (node != null) {
				SetRange(node, matches.Skip(1));
				Builder.Matches?.Add(new AstNodeMatch(null, node));
			}
			else if (Builder.Matches != null) {
				foreach (var match in matches)
					Builder.Matches.Add(match);
			}
		}

		internal void Parse(DecoratedTerm decorated)
		{
			bool isSymbol = (decorated.Inner is Terminal) || (decorated.Inner is NonTerminal) || (decorated.Inner is DecoratedTerm);
			if ((decorated.Label != null) && !isSymbol) {
				// A labelled group becomes one match whose node holds the group's matches.
				Builder.OpenScope();
				decorated.Inner.Parse(this);
				var matches = Builder.CloseScope();
				var group = new AstNode(0);
				foreach (var match in matches)
					group.AddChild(match.Node);
				SetRange(group, matches);
				Builder.Matches.Add(new AstNodeMatch(decorated.Label, group));
			}
			else {
				int count = Builder.Matches.Count;
				decorated.Inner.Parse(this);
				if ((decorated.Label != null) && (Builder.Matches.Count == count + 1))
					Builder.Matches[count].Label = decorated.Label;
			}
			foreach (var action in decorated.CompleteActions)
				action(State);
		}

		/// <summary>Reports a required item that the look-ahead token can't start, through its error handler if it has one.</summary>
		internal void ReportMissing(Term term)
		{
			IParserErrorResult result = ParserErrorResults.Continue;
			for (var decorated = term as DecoratedTerm; decorated != null; decorated = decorated.Inner as DecoratedTerm) {
				if (decorated.ErrorHandler != null) {
					result = decorated.ErrorHandler(State);
					break;
				}
			}
			if (result == ParserErrorResults.NoReport)
				return;
			var reader = State.TokenReader;
			var token = reader.LookAheadToken;
			var range = token.PositionRange;
			if ((State.UntargetableParseErrorTokenIds != null) && State.UntargetableParseErrorTokenIds.Contains(token.Id) && (reader.Token != null))
				range = new TextPositionRange(reader.Token.EndPosition);
			State.ReportError(new ParseError(ParseErrorLevel.Error, SR.GetString(SRName.ExpectedItem, term.ExpectedText), range));
		}

		private static void SetRange(IAstNode node, IEnumerable<IAstNodeMatch> matches)
		{
			var nodes = matches.Select(m => m.Node).Where(n => (n != null) && n.StartOffset.HasValue && n.EndOffset.HasValue).ToList();
			if (nodes.Count == 0)
				return;
			node.StartOffset = Math.Min(node.StartOffset ?? int.MaxValue, nodes.Min(n => n.StartOffset.Value));
			node.EndOffset = Math.Max(node.EndOffset ?? int.MinValue, nodes.Max(n => n.EndOffset.Value));
		}
	}

	/// <summary>A grammar: its root non-terminal.</summary>
	public abstract class Grammar
	{
		/// <summary>
		/// The key is ignored in this stub; the library's grammar keeps it as its key.
		/// </summary>
		protected Grammar(string key) { }

		public NonTerminal Root { get; protected set; }
		/// <summary>An item that matches nothing, for alternatives that only run actions.</summary>
		public static Term Empty => new EmptyTerm();
	}

	public class LLParseData : ILLParseData
	{
		public IAstNode Ast { get; set; }
		public IList<IParseError> Errors { get; set; } = new List<IParseError>();
		public ITextSnapshot Snapshot { get; set; }
	}

	public abstract class LLParserBase : IParser
	{
		protected LLParserBase(Grammar grammar)
		{
			Grammar = grammar ?? throw new ArgumentNullException(nameof(grammar));
		}

		public Grammar Grammar { get; }

		public abstract ITokenReader CreateTokenReader(ITextBufferReader reader);

		public IParseData Parse(IParseRequest request)
		{
			if (request == null) throw new ArgumentNullException(nameof(request));
			var state = new ParserState(request, CreateTokenReader(request.TextBufferReader));
			InitializeParserState(state, request);
			new LLParserEngine(state).Parse(Grammar.Root);
			SetParents(state.AstNodeBuilder.RootNode);
			return CreateParseData(request, state);
		}

		protected virtual void InitializeParserState(IParserState state, IParseRequest request)
		{
		}

		protected virtual IParseData CreateParseData(IParseRequest request, IParserState state)
		{
			var parseData = new LLParseData();
			InitializeParseData(parseData, state);
			return parseData;
		}

		protected virtual void InitializeParseData(LLParseData parseData, IParserState state)
		{
			parseData.Ast = state.AstNodeBuilder.RootNode;
			parseData.Errors = state.ParseErrors.ToList();
			parseData.Snapshot = state.Snapshot;
		}

		private static void SetParents(IAstNode node)
		{
			if (node == null) return;
			foreach (var child in node.Children) {
				if (child is AstNodeBase childBase)
					childBase.Parent = node;
				SetParents(child);
			}
		}
	}
}
