// Stand-in for the host's IntelliPrompt: completion and quick-info sessions, their providers,
// HTML content, images and navigable symbols. No popups are drawn; sessions keep their state.
namespace QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using QuaneniaSoftware.Text;

	public enum IntelliPromptSessionTypes
	{
		Completion,
		QuickInfo,
	}

	public interface IIntelliPromptSession
	{
		IntelliPromptSessionTypes SessionType { get; }
	}

	public class IntelliPromptSessionCollection : Collection<IIntelliPromptSession>
	{
		public bool Contains(IntelliPromptSessionTypes sessionType) { return this.Any(s => s.SessionType == sessionType); }
	}

	public interface IContentProvider
	{
		object GetContent();
	}

	public interface IImageSourceProvider
	{
	}

	public enum CommonImageKind
	{
		Element,
		ElementAttribute,
		ElementXmlComment,
		ElementXmlData,
		Enum,
	}

	public enum CompletionSelectionState
	{
		Partial,
		Selected,
	}

	[Flags]
	public enum CompletionMatchOptions
	{
		/// <summary>Typed text matches an item's text ignoring case.</summary>
		MatchCasingPartially = 1,
	}

	public interface ICompletionItem
	{
		string Text { get; }
		string AutoCompletePreText { get; }
	}

	public class CompletionSelection
	{
		public CompletionSelection(ICompletionItem item, CompletionSelectionState state)
		{
			Item = item;
			State = state;
		}

		public ICompletionItem Item { get; }
		public CompletionSelectionState State { get; }
	}

	public interface ICompletionSession : IIntelliPromptSession
	{
		void SortItems();
	}

	public interface ICompletionProvider
	{
		bool RequestSession(IEditorView view, bool canCommitWithoutPopup);
	}

	public interface IQuickInfoSession : IIntelliPromptSession
	{
	}

	public interface IQuickInfoProvider
	{
		bool RequestSession(IEditorView view, int offset);
	}

	public interface INavigableSymbol
	{
		int HierarchyLevel { get; }
		TextSnapshotOffset? NavigationSnapshotOffset { get; }
		TextSnapshotRange SnapshotRange { get; }
		IContentProvider ContentProvider { get; }
	}

	public interface INavigableSymbolSet : IEnumerable<INavigableSymbol>
	{
		bool IsPartial { get; }
	}

	public interface INavigableRequestContext
	{
	}

	public static class NavigableRequestContexts
	{
		/// <summary>A request from the navigation drop-downs above the editor.</summary>
		public static readonly INavigableRequestContext NavigableSymbolSelector = new Context();
		/// <summary>A request from a document outline tool window.</summary>
		public static readonly INavigableRequestContext DocumentOutline = new Context();

		private sealed class Context : INavigableRequestContext { }
	}

	public interface INavigableSymbolProvider
	{
		INavigableSymbolSet GetSymbols(INavigableRequestContext context, TextSnapshotOffset snapshotOffset, INavigableSymbol parentSymbol);
	}
}

namespace QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Linq;
	using QuaneniaSoftware.Text;
	using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting;
	using QuaneniaSoftware.UI.WinForms.Drawing;

	public class CommonImageSourceProvider : IImageSourceProvider
	{
		/// <summary>
		/// The image kind is ignored and no image is made here, unlike the library, which supplies
		/// the common image for that kind.
		/// </summary>
		public CommonImageSourceProvider(CommonImageKind kind) { }
	}

	/// <summary>Content written as an HTML snippet.</summary>
	public class HtmlContentProvider : IContentProvider
	{
		public HtmlContentProvider(string htmlSnippet) { HtmlSnippet = htmlSnippet; }

		public string HtmlSnippet { get; }
		public Color? BackgroundColorHint { get; set; }

		/// <summary>Returns the snippet.</summary>
		public object GetContent() { return HtmlSnippet; }

		public static string Escape(string text)
		{
			return (text ?? string.Empty).Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
		}

		public static UIColor ResolveForegroundColor(IHighlightingStyleRegistry registry, IClassificationType classificationType, Color defaultColor)
		{
			var style = ((registry != null) && (classificationType != null)) ? registry[classificationType] : null;
			return ((style != null) && style.Foreground.HasValue) ? style.Foreground.Value : defaultColor;
		}

		public static UIColor GetKeywordForegroundColor(IHighlightingStyleRegistry registry) { return Resolve(registry, "Keyword", Color.Blue); }

		public static UIColor GetNeutralForegroundColor(IHighlightingStyleRegistry registry) { return Resolve(registry, "PlainText", Color.Gray); }

		public static UIColor GetCommentForegroundColor(IHighlightingStyleRegistry registry) { return Resolve(registry, "Comment", Color.Green); }

		private static UIColor Resolve(IHighlightingStyleRegistry registry, string key, Color defaultColor)
		{
			return ResolveForegroundColor(registry, registry?.GetClassificationType(key), defaultColor);
		}
	}

	public class CompletionItem : ICompletionItem
	{
		/// <summary>
		/// Only the text and the insert text are kept here; the image, content provider,
		/// description and tag are dropped, unlike the library's item, which keeps each of them for
		/// the list and its tooltip.
		/// </summary>
		public CompletionItem(string text, IImageSourceProvider imageSourceProvider, IContentProvider contentProvider = null, string insertText = null, string fullDescription = null, object tag = null)
		{
			Text = text;
			AutoCompletePreText = insertText ?? text;
		}

		public string Text { get; }
		public string AutoCompletePreText { get; }
	}

	public class CompletionItemCollection : List<ICompletionItem>
	{
		/// <summary>Groups several changes; the stand-in has no list to refresh, so the batch only marks the group.</summary>
		public IDisposable CreateBatch() { return new Batch(); }

		private sealed class Batch : IDisposable { public void Dispose() { } }
	}

	public abstract class CompletionProviderBase : ICompletionProvider
	{
		public abstract bool RequestSession(IEditorView view, bool canCommitWithoutPopup);
	}

	/// <summary>A completion list over a range of the view's text; committing puts the selected item's text there.</summary>
	public class CompletionSession : ICompletionSession
	{
		private TextSnapshotRange range;

		public event EventHandler Committed;

		public IntelliPromptSessionTypes SessionType => IntelliPromptSessionTypes.Completion;
		public IEditorView View { get; private set; }
		public bool IsOpen { get; private set; }
		public bool CanCommitWithoutPopup { get; set; }
		public object Context { get; set; }
		public CompletionMatchOptions MatchOptions { get; set; }
		public ICollection<char> AllowedCharacters { get; } = new HashSet<char>();
		public CompletionItemCollection Items { get; } = new CompletionItemCollection();
		public CompletionSelection Selection { get; set; }

		/// <summary>The range of text the session replaces when it commits.</summary>
		public TextSnapshotRange SnapshotRange => range.TranslateTo(View.CurrentSnapshot, TextRangeTrackingModes.ExpandBothEdges);

		public void SortItems() { Items.Sort((a, b) => string.Compare(a.Text, b.Text, StringComparison.OrdinalIgnoreCase)); }

		public void Open(IEditorView view) { Open(view, new TextRange(view.Selection.EndOffset)); }

		public void Open(IEditorView view, TextRange textRange)
		{
			View = view ?? throw new ArgumentNullException(nameof(view));
			range = new TextSnapshotRange(view.CurrentSnapshot, textRange.NormalizedTextRange);
			IsOpen = true;
			view.SyntaxEditor.IntelliPrompt.Sessions.Add(this);
			UpdateSelection();
		}

		/// <summary>Selects the first item that starts with the text typed into the range.</summary>
		public void UpdateSelection()
		{
			var typed = SnapshotRange.Text ?? string.Empty;
			var comparison = (MatchOptions & CompletionMatchOptions.MatchCasingPartially) != 0 ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
			var item = Items.FirstOrDefault(i => i.Text.StartsWith(typed, comparison));
			Selection = (item == null) ? null : new CompletionSelection(item, typed.Length > 0 ? CompletionSelectionState.Selected : CompletionSelectionState.Partial);
		}

		public void Commit()
		{
			if (!IsOpen)
				return;
			var item = (Selection != null) ? Selection.Item : null;
			var target = SnapshotRange;
			Close(false);
			if (item == null)
				return;
			((EditorView)View).ReplaceRange(TextChangeTypes.AutoComplete, target.TextRange, item.AutoCompletePreText);
			OnCommitted(EventArgs.Empty);
		}

		public void Cancel() { Close(true); }

		public void Close(bool cancelled)
		{
			if (!IsOpen)
				return;
			IsOpen = false;
			View.SyntaxEditor.IntelliPrompt.Sessions.Remove(this);
		}

		protected virtual void OnCommitted(EventArgs e) { Committed?.Invoke(this, e); }

		/// <summary>Typed text that is part of an item name keeps the list open; anything else commits the selected item or closes.</summary>
		protected virtual void OnViewTextInput(IEditorView view, TextCompositionEventArgs e)
		{
			if ((e == null) || string.IsNullOrEmpty(e.Text))
				return;
			if (e.Text.All(c => char.IsLetterOrDigit(c) || AllowedCharacters.Contains(c)))
				return;
			if ((Selection != null) && (Selection.State == CompletionSelectionState.Selected))
				Commit();
			else
				Cancel();
		}

		internal void NotifyViewTextInput(IEditorView view, TextCompositionEventArgs e) { OnViewTextInput(view, e); }
	}

	public abstract class QuickInfoProviderBase : IQuickInfoProvider
	{
		protected abstract IEnumerable<Type> ContextTypes { get; }

		/// <summary>Whether the request came from the pointer rather than the keyboard.</summary>
		public bool CanTrackPointerInput { get; set; }

		public abstract object GetContext(IEditorView view, int offset);

		protected abstract bool RequestSession(IEditorView view, object context);

		public bool RequestSession(IEditorView view, int offset)
		{
			var context = GetContext(view, offset);
			if ((context == null) || !ContextTypes.Any(t => t.IsInstanceOfType(context)))
				return false;
			return RequestSession(view, context);
		}
	}

	public class QuickInfoSession : IQuickInfoSession
	{
		public IntelliPromptSessionTypes SessionType => IntelliPromptSessionTypes.QuickInfo;
		public object Context { get; set; }
		public object Content { get; set; }
		public TextRange TextRange { get; private set; }

		/// <summary>
		/// The session joins the editor's session list, but no popup shows the content and nothing
		/// here removes the session again. The library displays the content and closes the session
		/// when the caret or pointer moves away.
		/// </summary>
		public void Open(IEditorView view, TextRange textRange)
		{
			TextRange = textRange;
			view.SyntaxEditor.IntelliPrompt.Sessions.Add(this);
		}
	}

	public class NavigableSymbol : INavigableSymbol
	{
		public int HierarchyLevel { get; set; }
		public TextSnapshotOffset? NavigationSnapshotOffset { get; set; }
		public TextSnapshotRange SnapshotRange { get; set; }
		public IContentProvider ContentProvider { get; set; }
	}

	public class NavigableSymbolSet : INavigableSymbolSet
	{
		private readonly List<INavigableSymbol> symbols;

		public NavigableSymbolSet(IEnumerable<INavigableSymbol> symbols)
		{
			this.symbols = (symbols != null) ? symbols.ToList() : new List<INavigableSymbol>();
		}

		public bool IsPartial { get; set; }
		public IEnumerator<INavigableSymbol> GetEnumerator() { return symbols.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
