using System.Collections.Generic;
using QuaneniaSoftware.Text.Parsing;

namespace QuaneniaSoftware.Text.Languages.Xml
{
	/// <summary>
	/// Validates XML documents as they are parsed.
	/// </summary>
	public interface IXmlValidator
	{
		/// <summary>
		/// Validates the text of the request and returns the errors found.
		/// </summary>
		/// <param name="request">The <see cref="IParseRequest"/> whose text is validated.</param>
		/// <param name="ast">The AST that the parser built from the text.</param>
		/// <returns>The <see cref="IParseError"/> objects for the errors found.</returns>
		IEnumerable<IParseError> Validate(IParseRequest request, IAstNode ast);
	}
}
