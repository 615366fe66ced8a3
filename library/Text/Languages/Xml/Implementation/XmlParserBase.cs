using System;
using System.Collections.Generic;
using System.Linq;
using QuaneniaSoftware.Text.Parsing;
using QuaneniaSoftware.Text.Parsing.LLParser;
using QuaneniaSoftware.Text.Parsing.LLParser.Implementation;

namespace QuaneniaSoftware.Text.Languages.Xml.Implementation
{
	/// <summary>
	/// Represents the base implementation of an <see cref="ILLParser"/> that parses a XML document.
	/// </summary>
	public abstract class XmlParserBase : LLParserBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="XmlParserBase"/> class.
		/// </summary>
		/// <param name="grammar">The <see cref="Grammar"/> to use for the parser.</param>
		protected XmlParserBase(Grammar grammar)
			: base(grammar)
		{
		}

		/// <summary>
		/// Creates an instance of a <see cref="IParseData"/> class to contain parse results.
		/// </summary>
		/// <param name="request">The <see cref="IParseRequest"/> used to perform the parse operation.</param>
		/// <param name="state">The <see cref="IParserState"/> that resulted from the last parse operation.</param>
		/// <returns>
		/// An instance of a <see cref="IParseData"/> class.
		/// </returns>
		protected override IParseData CreateParseData(IParseRequest request, IParserState state)
		{
			if (request == null) throw new ArgumentNullException(ParameterNames.Request);
			if (state == null) throw new ArgumentNullException(ParameterNames.State);

			XmlParseData result = new XmlParseData();
			// Any error from the grammar parse marks the document as not well-formed, and the
			// validator is skipped then.
			result.IsWellFormed = !state.ParseErrors.Any();
			// Validation runs before InitializeParseData, so errors it reports are included in the
			// parse data.
			if (result.IsWellFormed) this.Validate(request, state);

			this.InitializeParseData(result, state);

			XmlParserContext context = state.CustomData as XmlParserContext;
			// The context can only clear the flag; it never turns a document with parse errors
			// into a well-formed one.
			if (context != null) result.IsWellFormed &= context.IsWellFormed;

			return result;
		}

		/// <summary>
		/// Initializes the <see cref="IParserState"/>.
		/// </summary>
		/// <param name="state">The <see cref="IParserState"/> to initialize.</param>
		/// <param name="request">The <see cref="IParseRequest"/> used to perform the parse operation.</param>
		protected override void InitializeParserState(IParserState state, IParseRequest request)
		{
			base.InitializeParserState(state, request);
			
			// Sets the untargetable error token IDs to the single value -1, passed to the base
			// parser state.
			if (state != null) state.UntargetableParseErrorTokenIds = new Int32[] { -1 };
		}

		/// <summary>
		/// Validates the data for the parse result.
		/// </summary>
		/// <param name="request">The <see cref="IParseRequest"/> used to perform the parse operation.</param>
		/// <param name="state">The <see cref="IParserState"/> that resulted from the last parse operation.</param>
		protected virtual void Validate(IParseRequest request, IParserState state)
		{
			if (request == null) throw new ArgumentNullException(ParameterNames.Request);
			if (state == null) throw new ArgumentNullException(ParameterNames.State);

			// Without a text reader or a language no validator is looked up, and the parse stays
			// well-formed.
			if ((request.TextBufferReader != null) && (request.Language != null))
			{
				IXmlValidator validator = request.Language.GetService<IXmlValidator>();
				if (validator != null)
				{
					IAstNode documentRootNode = (state.AstNodeBuilder != null ? state.AstNodeBuilder.RootNode : null);
					// The root node may be null when no AST builder is present; validators must
					// accept that.
					IEnumerable<IParseError> errors = validator.Validate(request, documentRootNode);
					// Null error collections and null entries are ignored rather than reported.
					if (errors != null)
						foreach (IParseError error in errors)
							if (error != null)
								state.ReportError(error);
				}
			}
		}
	}
}
