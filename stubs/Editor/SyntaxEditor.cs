// Stand-in for the host's SyntaxEditor control: no window and no drawing. It holds a document
// and one view with a caret and selection, applies typing, Enter and other edits to the document,
// and tells the language and its services about each change, as the control does.
namespace QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor
{
	using System;
	using System.Drawing;
	using System.Linq;
	using QuaneniaSoftware.Text;
	using QuaneniaSoftware.Text.Implementation;
	using QuaneniaSoftware.Text.Utility;
	using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting;
	using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt;
	using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.Implementation;

	public interface IEditorDocumentTextChangeEventSink
	{
		void NotifyDocumentTextChanged(SyntaxEditor editor, EditorSnapshotChangedEventArgs e);
		void NotifyDocumentTextChanging(SyntaxEditor editor, EditorSnapshotChangingEventArgs e);
	}

	public class EditorSnapshotChangedEventArgs : EventArgs
	{
		public EditorSnapshotChangedEventArgs(ITextChange textChange, string typedText)
		{
			TextChange = textChange;
			TypedText = typedText;
		}

		public ITextChange TextChange { get; }
		/// <summary>The text typed by the user, or <see langword="null"/> when the change was not typing.</summary>
		public string TypedText { get; }
		public ITextSnapshot OldSnapshot => TextChange.OldSnapshot;
	}

	public class EditorSnapshotChangingEventArgs : EventArgs
	{
	}

	public class TextCompositionEventArgs : EventArgs
	{
		public TextCompositionEventArgs(string text) { Text = text; }

		public string Text { get; }
		public bool Handled { get; set; }
	}

	public interface ITextView
	{
		SyntaxEditor SyntaxEditor { get; }
		ITextSnapshot CurrentSnapshot { get; }
	}

	public interface IEditorViewSelection
	{
		int StartOffset { get; }
		int EndOffset { get; }
		TextSnapshotOffset EndSnapshotOffset { get; }
	}

	public interface IEditorViewScroller
	{
		void ScrollToCaret();
	}

	public interface IEditorViewIntelliPrompt
	{
		bool RequestCompletionSession();
	}

	public interface IEditorView : ITextView
	{
		IEditorViewSelection Selection { get; }
		IEditorViewIntelliPrompt IntelliPrompt { get; }
		IEditorViewScroller Scroller { get; }
		IHighlightingStyleRegistry HighlightingStyleRegistry { get; }
		Color DefaultBackgroundColor { get; }
		/// <summary>Returns a reader at the caret.</summary>
		ITextSnapshotReader GetReader();
	}

	public class SyntaxEditorIntelliPrompt
	{
		public IntelliPromptSessionCollection Sessions { get; } = new IntelliPromptSessionCollection();
	}

	public class SyntaxEditor
	{
		private CodeDocument document;

		public SyntaxEditor(CodeDocument document)
		{
			ActiveView = new EditorView(this);
			Document = document;
		}

		public CodeDocument Document {
			get { return document; }
			set {
				if (document != null) document.TextChanged -= OnDocumentTextChanged;
				document = value ?? throw new ArgumentNullException(nameof(value));
				document.TextChanged += OnDocumentTextChanged;
				ActiveView.Select(0, 0);
			}
		}

		public EditorView ActiveView { get; }
		public SyntaxEditorIntelliPrompt IntelliPrompt { get; } = new SyntaxEditorIntelliPrompt();

		internal void NotifyChanging(EditorSnapshotChangingEventArgs e)
		{
			foreach (var sink in Sinks())
				sink.NotifyDocumentTextChanging(this, e);
		}

		private void OnDocumentTextChanged(object sender, TextChangedEventArgs e)
		{
			ActiveView.OnDocumentTextChanged(e.Change);
			var args = new EditorSnapshotChangedEventArgs(e.Change, ReferenceEquals(e.Change.Source, ActiveView) ? ActiveView.TypedText : null);
			foreach (var sink in Sinks())
				sink.NotifyDocumentTextChanged(this, args);
		}

		/// <summary>The language, then each of its services, that wants to hear of text changes.</summary>
		private IEditorDocumentTextChangeEventSink[] Sinks()
		{
			var language = document.Language;
			if (language == null)
				return new IEditorDocumentTextChangeEventSink[0];
			var sinks = language.GetServices<IEditorDocumentTextChangeEventSink>().Where(s => !ReferenceEquals(s, language));
			return ((language is IEditorDocumentTextChangeEventSink own) ? new[] { own }.Concat(sinks) : sinks).ToArray();
		}
	}

	public class EditorView : IEditorView, IEditorViewSelection, IEditorViewScroller, IEditorViewIntelliPrompt
	{
		private int anchor;
		private int caret;
		private int? pendingCaret;

		internal EditorView(SyntaxEditor editor) { SyntaxEditor = editor; }

		public SyntaxEditor SyntaxEditor { get; }
		public ITextSnapshot CurrentSnapshot => SyntaxEditor.Document.CurrentSnapshot;
		public IEditorViewSelection Selection => this;
		public IEditorViewIntelliPrompt IntelliPrompt => this;
		public IEditorViewScroller Scroller => this;
		public IHighlightingStyleRegistry HighlightingStyleRegistry { get; set; } = AmbientHighlightingStyleRegistry.Instance;
		public Color DefaultBackgroundColor { get; set; } = Color.White;
		/// <summary>The text being typed while its change is applied.</summary>
		internal string TypedText { get; private set; }

		public int StartOffset => Math.Min(anchor, caret);
		public int EndOffset => Math.Max(anchor, caret);
		public TextSnapshotOffset EndSnapshotOffset => new TextSnapshotOffset(CurrentSnapshot, EndOffset);
		public TextSnapshotRange SnapshotRange => new TextSnapshotRange(CurrentSnapshot, StartOffset, EndOffset);

		public ITextPositionRangeCollection GetPositionRanges()
		{
			return TextPositionRange.CreateCollection(new TextPositionRange(CurrentSnapshot.OffsetToPosition(anchor), CurrentSnapshot.OffsetToPosition(caret)), true);
		}

		public void Select(int anchorOffset, int caretOffset)
		{
			int length = CurrentSnapshot.Length;
			anchor = Math.Max(0, Math.Min(anchorOffset, length));
			caret = Math.Max(0, Math.Min(caretOffset, length));
		}

		/// <summary>
		/// The body is empty because there is no window to scroll, unlike the library, which
		/// scrolls the view until the caret is visible.
		/// </summary>
		public void ScrollToCaret() { }

		public ITextSnapshotReader GetReader() { return CurrentSnapshot.GetReader(caret); }

		public bool RequestCompletionSession()
		{
			var provider = SyntaxEditor.Document.Language?.GetService<ICompletionProvider>();
			return (provider != null) && provider.RequestSession(this, false);
		}

		public bool RequestQuickInfoSession(int offset)
		{
			var provider = SyntaxEditor.Document.Language?.GetService<IQuickInfoProvider>();
			return (provider != null) && provider.RequestSession(this, offset);
		}

		/// <summary>Types text at the caret: open sessions see it first and may handle it.</summary>
		public void TypeText(string text)
		{
			var input = new TextCompositionEventArgs(text);
			foreach (var session in SyntaxEditor.IntelliPrompt.Sessions.OfType<CompletionSession>().ToList()) {
				session.NotifyViewTextInput(this, input);
				if (input.Handled)
					return;
			}
			SyntaxEditor.NotifyChanging(new EditorSnapshotChangingEventArgs());
			TypedText = text;
			try {
				ReplaceRange(TextChangeTypes.Typing, new TextRange(StartOffset, EndOffset), text);
			}
			finally {
				TypedText = null;
			}
			foreach (var session in SyntaxEditor.IntelliPrompt.Sessions.OfType<CompletionSession>().ToList())
				session.UpdateSelection();
		}

		/// <summary>Presses Enter: commits an open completion list, else breaks the line and indents the new one.</summary>
		public void PressEnter()
		{
			var session = SyntaxEditor.IntelliPrompt.Sessions.OfType<CompletionSession>().FirstOrDefault();
			if (session != null) {
				session.Commit();
				return;
			}
			var document = SyntaxEditor.Document;
			SyntaxEditor.NotifyChanging(new EditorSnapshotChangingEventArgs());
			string lineBreak = "\r\n";
			string indent = string.Empty;
			var indentProvider = document.Language?.GetService<IIndentProvider>();
			var snapshot = CurrentSnapshot;
			int defaultAmount = snapshot.Lines[snapshot.OffsetToPosition(StartOffset).Line].IndentAmount;
			if ((indentProvider != null) && (indentProvider.Mode == IndentMode.Smart)) {
				// The indent is worked out for the text as it will be once the line is broken.
				var broken = new CodeDocument(snapshot.Text.Substring(0, StartOffset) + lineBreak + snapshot.Text.Substring(EndOffset)) { TabSize = document.TabSize, Language = document.Language };
				indent = StringHelper.GetIndentText(document.AutoConvertTabsToSpaces, document.TabSize, indentProvider.GetIndentAmount(new TextSnapshotOffset(broken.CurrentSnapshot, StartOffset + lineBreak.Length), defaultAmount));
			}
			ReplaceRange(TextChangeTypes.Enter, new TextRange(StartOffset, EndOffset), lineBreak + indent);
		}

		/// <summary>Inserts text before and after the selection; the caret ends up after the text before it.</summary>
		public void InsertSurroundingText(string pretext, string posttext)
		{
			pretext = pretext ?? string.Empty;
			posttext = posttext ?? string.Empty;
			int start = StartOffset, end = EndOffset;
			var selected = CurrentSnapshot.GetSubstring(new TextRange(start, end));
			pendingCaret = start + pretext.Length + selected.Length;
			ReplaceRange(TextChangeTypes.Custom, new TextRange(start, end), pretext + selected + posttext);
		}

		/// <summary>Comments the selected lines, or the caret's line, with the language's line commenter.</summary>
		public void CommentLines() { SyntaxEditor.Document.Language?.GetService<ILineCommenter>()?.Comment(CurrentSnapshot, GetPositionRanges(), new TextChangeOptions()); }

		public void UncommentLines() { SyntaxEditor.Document.Language?.GetService<ILineCommenter>()?.Uncomment(CurrentSnapshot, GetPositionRanges(), new TextChangeOptions()); }

		/// <summary>Selects the code block around the selection, one step wider each time.</summary>
		public bool SelectBlock()
		{
			var range = SyntaxEditor.Document.Language?.GetService<ICodeBlockFinder>()?.Find(SnapshotRange);
			if (range == null)
				return false;
			var current = range.Value.TranslateTo(CurrentSnapshot, TextRangeTrackingModes.Default);
			Select(current.StartOffset, current.EndOffset);
			return true;
		}

		internal void ReplaceRange(TextChangeTypes type, TextRange range, string text)
		{
			SyntaxEditor.Document.ApplyChange(type, range, text, new TextChangeOptions { CheckReadOnly = true }, this);
		}

		/// <summary>Keeps the caret and selection on the same text as the document changes.</summary>
		internal void OnDocumentTextChanged(ITextChange change)
		{
			if (pendingCaret.HasValue) {
				anchor = caret = pendingCaret.Value;
				pendingCaret = null;
				return;
			}
			var mode = ((change.Options != null) && change.Options.RetainSelection) ? TextOffsetTrackingMode.Negative : TextOffsetTrackingMode.Positive;
			anchor = new TextSnapshotOffset(change.OldSnapshot, anchor).TranslateTo(change.NewSnapshot, mode).Offset;
			caret = new TextSnapshotOffset(change.OldSnapshot, caret).TranslateTo(change.NewSnapshot, mode).Offset;
		}
	}
}
