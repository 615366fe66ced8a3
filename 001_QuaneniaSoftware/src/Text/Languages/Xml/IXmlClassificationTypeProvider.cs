namespace QuaneniaSoftware.Text.Languages.Xml
{
	/// <summary>
	/// Provides the classification types that XML tokens are drawn with.
	/// </summary>
	public interface IXmlClassificationTypeProvider
	{
		IClassificationType XmlAttribute { get; }
		IClassificationType XmlAttributeValue { get; }
		IClassificationType XmlCDataSection { get; }
		IClassificationType XmlComment { get; }
		IClassificationType XmlDeclaration { get; }
		IClassificationType XmlDelimiter { get; }
		IClassificationType XmlEntity { get; }
		IClassificationType XmlName { get; }
		IClassificationType XmlProcessingInstruction { get; }
	}
}
