using System;
using System.Diagnostics.CodeAnalysis;
using QuaneniaSoftware.Text.Parsing;
using QuaneniaSoftware.Text.Parsing.LLParser;
using QuaneniaSoftware.Text.Parsing.LLParser.Implementation;

namespace QuaneniaSoftware.Text.Languages.Xml.Implementation
{
	/// <summary>
	/// Represents the result of a language parse operation.
	/// </summary>
	public class XmlParseData : LLParseData, IXmlParseData
	{
		/// <summary>
		/// Defaults to false until the parser sets it after checking errors.
		/// </summary>
		private Boolean isWellFormed;

		/// <summary>
		/// Gets or sets a value indicating whether the document is well-formed.
		/// </summary>
		/// <value>
		/// <see langword="true"/> if the document is well-formed; otherwise, <see langword="false"/>.
		/// </value>
		public Boolean IsWellFormed
		{
			get => this.isWellFormed;
			set => this.isWellFormed = value;
		}
	}
}
