using System.Collections.Generic;
using QuaneniaSoftware.Text.Parsing;

namespace QuaneniaSoftware.Text.Languages.Xml
{
	/// <summary>
	/// Validates XML documents as they are parsed.
	/// </summary>
	public interface IXmlValidator
	{
		/// <summary>Validates the text of the request and returns the errors found.</summary>
		IEnumerable<IParseError> Validate(IParseRequest request, IAstNode ast);
	}
}
