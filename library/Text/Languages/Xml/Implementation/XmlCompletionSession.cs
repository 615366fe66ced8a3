using System;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Languages.Xml;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using QuaneniaSoftware.Internal;

namespace QuaneniaSoftware.Text.Languages.Xml.Implementation
{
    /// <summary>
    /// Represents an interactive editor XML language completion provider <see cref="ICompletionSession"/>.
    /// </summary>
    public class XmlCompletionSession : CompletionSession
    {
        #region OnCommitted

        /// <summary>
        /// Raises the <see cref="CompletionSession.Committed"/> event.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnCommitted(EventArgs e) {
            base.OnCommitted(e);

            if (this.View != null) {
                var xmlContext = this.Context as IXmlContext;
                if (xmlContext != null) {
                    // Show completions after attributes
                    if (xmlContext.Type == XmlContextType.InsideAttribute) {
                        // After an attribute is committed a new session is requested at once, so
                        // the next attribute or value list appears without a keystroke.
                        this.View.IntelliPrompt.RequestCompletionSession();
                    }
                }
            }
        }

        #endregion

        #region OnViewTextInput

        /// <summary>
        /// Called when a <see cref="IEditorView"/> receives an input by a character via the keyboard.
        /// </summary>
        /// <param name="view">The associated <see cref="IEditorView"/>.</param>
        /// <param name="e">The <see cref="TextCompositionEventArgs"/> instance containing the event data.</param>
        protected override void OnViewTextInput(IEditorView view, TextCompositionEventArgs e) {
            if (e != null) {
                var text = e.Text;
                switch (text) {
                    // Commit at the attribute delimiter
                    case "\"":
                        // A quote commits only when an item is fully selected; otherwise the
                        // session is cancelled and the quote is typed as normal text.
                        if ((this.Selection != null) && (this.Selection.Item != null) && (this.Selection.State == CompletionSelectionState.Selected)) {
                            // If the committed text already ends with a quote, the typed one is
                            // swallowed so the value is not given two quotes.
                            e.Handled = ((this.Selection.Item.AutoCompletePreText != null) && (this.Selection.Item.AutoCompletePreText.EndsWith("\"", StringComparison.Ordinal)));
                            this.Commit();
                        } else {
                            this.Cancel();
                        }
                        return;

                    // Commit at the tag end if the current context is inside an XML element's attributes
                    case ">":
                        var xmlContext = this.Context as IXmlContext;
                        // ">" only commits among a tag's attributes; elsewhere it falls through to
                        // the base handling.
                        if ((xmlContext != null) && (xmlContext.Type == XmlContextType.InsideAttribute)) {
                            if ((this.Selection != null) && (this.Selection.State == CompletionSelectionState.Selected)) {
                                // The ">" is swallowed only when the committed text already ends
                                // with one; otherwise it is typed after the item and ends the tag.
                                e.Handled = ((this.Selection.Item.AutoCompletePreText != null) && (this.Selection.Item.AutoCompletePreText.EndsWith(">", StringComparison.Ordinal)));
                                this.Commit();
                            } else {
                                this.Cancel();
                            }
                            return;
                        }
                        break;
                }
            }

            // Fall through to the base implementation
            base.OnViewTextInput(view, e);
        }

        #endregion

    }
}
