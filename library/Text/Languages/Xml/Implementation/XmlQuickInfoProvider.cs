namespace QuaneniaSoftware.Text.Languages.Xml.Implementation
{
	using System;
	using System.Collections.Generic;
	using QuaneniaSoftware.Internal;
	using QuaneniaSoftware.Text;
	using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor;
	using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt;
	using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.Implementation;

	/// <summary>
	/// Represents an <see cref="IQuickInfoProvider"/> implementation for syntax languages derived from the <see cref="XmlSyntaxLanguage"/>.
	/// </summary>
	public class XmlQuickInfoProvider : QuickInfoProviderBase {

		/// <summary>
		/// Gets a collection of context <see cref="Type">types</see> supported by this provider.
		/// </summary>
		protected override IEnumerable<Type> ContextTypes {
			// Only contexts produced by CreateContextAt for XML are accepted.
			get { return new Type[] { typeof(IXmlContext) }; }
		}

		/// <summary>
		/// Returns the context to use when resolving quick info at the specified location.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> instance that is calling the provider.</param>
		/// <param name="offset">The offset at which to return a context for quick info.</param>
		/// <returns>The context to use when resolving quick info at the specified location.</returns>
		public override object GetContext(IEditorView view, int offset) {
			return XmlSyntaxLanguage.CreateContextAt(view, offset);
		}

		/// <summary>
		/// Occurs when a session is being opened to update the actual content prior to displaying it.
		/// </summary>
		/// <param name="session">The <see cref="IQuickInfoSession"/> that is being opened.</param>
		/// <returns><see langword="true"/> to continue opening the session; otherwise, <see langword="false"/>.</returns>
		protected virtual bool OnSessionOpening(IQuickInfoSession session) {
			if (session == null)
				throw new ArgumentNullException("session");

			return true;
		}

		/// <summary>
		/// Called when this provider is requested to start a quick info session.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> instance that is calling the provider.</param>
		/// <param name="context">The context object.</param>
		/// <returns><see langword="true"/> if a session was opened; otherwise, <see langword="false"/>.</returns>
		protected override bool RequestSession(IEditorView view, object context) {
			if (view == null)
				throw new ArgumentNullException("view");

			var xmlContext = context as IXmlContext;
			// Without an initialization range there is no span to anchor the tooltip to.
			if ((xmlContext == null) || (xmlContext.InitializationSnapshotRange == null))
				return false;

			// Create the session
			QuickInfoSession session = new QuickInfoSession() {
				Context = context,
			};

			ContentProviderBase contentProvider = null;
			// Only element and attribute contexts yield content; any other type leaves content
			// null and the session is declined.
			switch (xmlContext.Type) {
				case XmlContextType.Element:
					contentProvider = new ElementContentProvider(view.HighlightingStyleRegistry, xmlContext);
					break;
				case XmlContextType.Attribute:
					contentProvider = new TargetContentProvider(view.HighlightingStyleRegistry, xmlContext);
					break;
			}

			// Update the content
			if (contentProvider != null) {
				// The background hint is set before content is generated so colors can be adapted.
				contentProvider.SetBackgroundColorHint(view.DefaultBackgroundColor);
				session.Content = contentProvider.GetContent();
			}

			// Overrides may veto or alter the session before the content check, so they can
			// replace the content.
			if (!this.OnSessionOpening(session))
				return false;

			if (session.Content == null)
				return false;

			// Sessions requested from the keyboard scroll the caret into view before opening.
			if (!this.CanTrackPointerInput)
				view.Scroller.ScrollToCaret();

			session.Open(view, (TextRange)xmlContext.InitializationSnapshotRange.Value);
			return true;
		}

	}
}
