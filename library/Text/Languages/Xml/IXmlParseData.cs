using System;
using QuaneniaSoftware.Text.Parsing.LLParser;

namespace QuaneniaSoftware.Text.Languages.Xml
{
	/// <summary>
	/// Represents the result of parsing an XML document.
	/// </summary>
	public interface IXmlParseData : ILLParseData
	{
		/// <summary>
		/// Gets a value indicating whether the document is well-formed.
		/// </summary>
		/// <value>
		/// <see langword="true"/> if the document is well-formed; otherwise, <see langword="false"/>.
		/// </value>
		Boolean IsWellFormed { get; }
	}
}
