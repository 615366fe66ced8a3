namespace QuaneniaSoftware.Text.Languages.Xml.Implementation {
    #region Imports
    using System.Diagnostics.CodeAnalysis;
    #endregion

    /// <summary>
    /// Represents a syntax language for XML.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public class XmlSyntaxLanguage : QuaneniaSoftware.Text.Implementation.SyntaxLanguage, QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IEditorDocumentTextChangeEventSink {

        private static QuaneniaSoftware.Products.AssemblyLicenseType mX;

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlSyntaxLanguage"/> class and registers its services.
        /// </summary>
        public XmlSyntaxLanguage() : base("Xml") {
            Bootstrap.Initialize();

            // Lexing, parsing and the classification types that tokens are drawn with
            var classificationTypeProvider = new XmlClassificationTypeProvider();
            classificationTypeProvider.RegisterAll();
            this.RegisterService<QuaneniaSoftware.Text.Languages.Xml.IXmlClassificationTypeProvider>(classificationTypeProvider);
            this.RegisterService<QuaneniaSoftware.Text.Lexing.ILexer>(new XmlLexer(classificationTypeProvider));
            this.RegisterService<QuaneniaSoftware.Text.Parsing.IParser>(new XmlParser(new XmlGrammar()));

            // Editing services
            this.RegisterService<QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.Outlining.IOutliner>(new XmlOutliner());
            this.RegisterService<QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.ICompletionProvider>(new XmlCompletionProvider());
            this.RegisterService<QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.IQuickInfoProvider>(new XmlQuickInfoProvider());
            this.RegisterService<QuaneniaSoftware.Text.ILineCommenter>(new XmlLineCommenter());
            this.RegisterService<QuaneniaSoftware.Text.ICodeBlockFinder>(new XmlCodeBlockFinder());
            this.RegisterService<QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.INavigableSymbolProvider>(new XmlNavigableSymbolProvider());
            this.RegisterService<QuaneniaSoftware.Text.IIndentProvider>(new XmlIndentProvider());
            QuaneniaSoftware.Text.Languages.Xml.XmlSyntaxLanguageExtensions.RegisterXmlEndTagAutoCompleter(this, new XmlEndTagAutoCompleter());
        }

        /// <summary>
        /// Occurs when a listener has been notified that the document text is changed.
        /// </summary>
        /// <param name="editor"><see cref="QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.SyntaxEditor"/> which triggered the call.</param>
        /// <param name="e"><see cref="QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.EditorSnapshotChangedEventArgs"/> that contains the event data.</param>
        void QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IEditorDocumentTextChangeEventSink.NotifyDocumentTextChanged(QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.SyntaxEditor editor, QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.EditorSnapshotChangedEventArgs e) {
            OnDocumentTextChanged(editor, e);
        }

        /// <summary>
        /// Occurs when a listener has been notified that the document text is changing.
        /// </summary>
        /// <param name="editor"><see cref="QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.SyntaxEditor"/> which triggered the call.</param>
        /// <param name="e"><see cref="QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.EditorSnapshotChangingEventArgs"/> that contains the event data.</param>
        void QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IEditorDocumentTextChangeEventSink.NotifyDocumentTextChanging(QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.SyntaxEditor editor, QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.EditorSnapshotChangingEventArgs e) {
            OnDocumentTextChanging(editor, e);
        }

        /// <summary>
        /// Creates an <see cref="T:QuaneniaSoftware.Text.Languages.Xml.IXmlContext" /> instance for the specified <see cref="T:QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IEditorView" /> at the specified offset.
        /// </summary>
        /// <param name="view">The <see cref="T:QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.ITextView" /> for which to retrieve the context.</param>
        /// <param name="offset">The zero-based character position in the document at which the context will be obtained.</param>
        /// <returns>An <see cref="T:QuaneniaSoftware.Text.Languages.Xml.IXmlContext" /> instance.</returns>
        internal static QuaneniaSoftware.Text.Languages.Xml.IXmlContext CreateContextAt(QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IEditorView view, int offset) {
            return new XmlContextFactory().CreateContext(new QuaneniaSoftware.Text.TextSnapshotOffset(view.CurrentSnapshot, offset));
        }

        /// <summary>
        /// Opens a completion session for the view unless one is already open, so repeated triggers
        /// while typing never stack a second completion list.
        /// </summary>
        internal static void RequestCompletion(QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IEditorView view) {
            if (view.SyntaxEditor.IntelliPrompt.Sessions.Contains(QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.IntelliPromptSessionTypes.Completion))
                return;
            
            view.IntelliPrompt.RequestCompletionSession();
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        protected virtual void OnDocumentTextChanged(QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.SyntaxEditor editor, QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.EditorSnapshotChangedEventArgs e) {
            // Any missing argument or text change ends the handler quietly, because a text-changed
            // notification may arrive without change data.
            if ((editor == null) || (e == null) || (e.TextChange == null))
                return;
            // Only edits made through the active view are handled, so changes from other views or
            // programmatic sources never open a popup here.
            if (e.TextChange.Source != editor.ActiveView)
                return;

            string typedText = e.TypedText;
            // A null typed text means the change did not come from typing, and none of the
            // triggers below apply to it.
            if (typedText == null)
                return;

            // This trigger fires only when the caret token is in the StartTag lexical state, so the same
            // character typed elsewhere does nothing.
            if (typedText == QuaneniaSoftware.Internal.StringLookup.SrK(1228)) {
                QuaneniaSoftware.Text.Lexing.IToken token = editor.ActiveView.GetReader().Token;
                if ((token != null) && (token.LexicalStateId == XmlLexicalStateId.StartTag))
                    RequestCompletion(editor.ActiveView);
                return;
            }

            // This trigger accepts the Default and StartTag lexical states, unlike the one above, which accepts
            // only StartTag.
            if (typedText == QuaneniaSoftware.Internal.StringLookup.SrK(772)) {
                QuaneniaSoftware.Text.Lexing.IToken token = editor.ActiveView.GetReader().Token;
                if ((token != null) && ((token.LexicalStateId == XmlLexicalStateId.Default) || (token.LexicalStateId == XmlLexicalStateId.StartTag)))
                    RequestCompletion(editor.ActiveView);
                return;
            }

            // Either of these two typed strings hands off to the end tag auto-completer, if the
            // language has one, and no completion list is requested.
            if ((typedText == QuaneniaSoftware.Internal.StringLookup.SrK(606)) || (typedText == QuaneniaSoftware.Internal.StringLookup.SrK(612))) {
                QuaneniaSoftware.Text.Languages.Xml.IXmlEndTagAutoCompleter endTagCompleter = QuaneniaSoftware.Text.Languages.Xml.XmlSyntaxLanguageExtensions.GetXmlEndTagAutoCompleter(this);
                if (endTagCompleter != null)
                    endTagCompleter.AutoComplete(editor.ActiveView);
                return;
            }

            // The reader starts at the caret, so PeekCharacter returns the character just after
            // the typed text.
            QuaneniaSoftware.Text.ITextSnapshotReader reader = editor.ActiveView.GetReader();
            char chr = reader.PeekCharacter();
            // When the caret sits before a quote inside an AttributeValueEnd token, completion opens
            // only if the character just before the caret is the same quote. That is an empty pair
            // of matching quotes, such as an attribute value just opened.
            if ((chr == '"') || (chr == '\'')) {
                QuaneniaSoftware.Text.Lexing.IToken token = reader.Token;
                if ((token != null) && (token.Id == XmlTokenId.AttributeValueEnd)) {
                    // This reads back one character, the character just before the caret.
                    if (reader.ReadCharacterReverse() == chr)
                        RequestCompletion(editor.ActiveView);
                }
                return;
            }

            // From here on, only a single typed letter can start completion, and pasted text or
            // multi-character input is ignored.
            if ((typedText.Length != 1) || !char.IsLetter(typedText[0]))
                return;
            // The letter must be followed by '>' or whitespace, so typing in the middle of an
            // existing word never opens a list.
            if ((chr != '>') && !char.IsWhiteSpace(chr))
                return;

            QuaneniaSoftware.Text.Lexing.IToken currentToken = reader.Token;
            // The caret token must be a StartTagText or StartTagEnd token. This moves the reader back one token to
            // check what precedes it.
            if ((currentToken == null) || ((currentToken.Id != XmlTokenId.StartTagText) && (currentToken.Id != XmlTokenId.StartTagEnd)))
                return;

            QuaneniaSoftware.Text.Lexing.IToken previousToken = reader.ReadTokenReverse();
            // The preceding token must be a one-character AttributeName token.
            if ((previousToken == null) || (previousToken.Id != XmlTokenId.AttributeName) || (previousToken.Length != 1))
                return;

            // This only peeks, so the reader stays just after the AttributeName token for the forward
            // reads below.
            previousToken = reader.PeekTokenReverse();
            if ((previousToken == null) || (previousToken.Id != XmlTokenId.StartTagText))
                return;

            // The reader moves forward past the current token and, when whitespace follows the
            // caret, past the next token as well. That leaves the next peek on the token after the
            // gap.
            reader.ReadToken();
            if (char.IsWhiteSpace(chr))
                reader.ReadToken();

            QuaneniaSoftware.Text.Lexing.IToken nextToken = reader.PeekToken();
            // Completion is requested only when the token that follows is a StartTagEnd or AttributeName token.
            if ((nextToken != null) && ((nextToken.Id == XmlTokenId.StartTagEnd) || (nextToken.Id == XmlTokenId.AttributeName)))
                RequestCompletion(editor.ActiveView);
        }

        protected virtual void OnDocumentTextChanging(QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.SyntaxEditor editor, QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.EditorSnapshotChangingEventArgs e) {
        }
    }
}
