using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using QuaneniaSoftware.Text.Parsing;

namespace QuaneniaSoftware.Text.Languages.Xml.Implementation
{
	/// <summary>
	/// Represents stateful information about a Xml document.
	/// </summary>
	public class XmlParserContext
	{
		private Stack<IAstNode> elementStack;
		private Boolean isWellFormed;

        /// <summary>
		/// Initializes a new instance of the <see cref="XmlParserContext"/> class.
        /// </summary>
        public XmlParserContext()
        {
        	// The stack starts empty and the document is assumed well-formed until a rule clears
        	// the flag.
        	this.elementStack = new Stack<IAstNode>();
        	// CreateParseData combines this flag with the parse-error check, so clearing it alone
        	// marks the result not well-formed.
        	this.IsWellFormed = true;
        }

        /// <summary>
        /// Gets a stack that keeps track of elements and their nesting levels.
        /// </summary>
        /// <value>A stack that keeps track of elements and their nesting levels.</value>
        public Stack<IAstNode> ElementStack => this.elementStack;

        /// <summary>
        /// Gets or sets a value indicating whether the document is well formed.
        /// </summary>
        /// <value>
        ///   <see langword="true"/> if the document is well formed; otherwise, <see langword="false"/>.
        /// </value>
        public Boolean IsWellFormed
        {
	        get => this.isWellFormed;
	        set => this.isWellFormed = value;
        }
	}
}
