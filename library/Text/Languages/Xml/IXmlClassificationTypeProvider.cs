namespace QuaneniaSoftware.Text.Languages.Xml
{
	/// <summary>
	/// Provides the classification types that XML tokens are drawn with.
	/// </summary>
	public interface IXmlClassificationTypeProvider
	{
		/// <summary>
		/// Gets the <see cref="IClassificationType"/> object for the XmlAttribute element.
		/// </summary>
		IClassificationType XmlAttribute { get; }

		/// <summary>
		/// Gets the <see cref="IClassificationType"/> object for the XmlAttributeValue element.
		/// </summary>
		IClassificationType XmlAttributeValue { get; }

		/// <summary>
		/// Gets the <see cref="IClassificationType"/> object for the XmlCDataSection element.
		/// </summary>
		IClassificationType XmlCDataSection { get; }

		/// <summary>
		/// Gets the <see cref="IClassificationType"/> object for the XmlComment element.
		/// </summary>
		IClassificationType XmlComment { get; }

		/// <summary>
		/// Gets the <see cref="IClassificationType"/> object for the XmlDeclaration element.
		/// </summary>
		IClassificationType XmlDeclaration { get; }

		/// <summary>
		/// Gets the <see cref="IClassificationType"/> object for the XmlDelimiter element.
		/// </summary>
		IClassificationType XmlDelimiter { get; }

		/// <summary>
		/// Gets the <see cref="IClassificationType"/> object for the XmlEntity element.
		/// </summary>
		IClassificationType XmlEntity { get; }

		/// <summary>
		/// Gets the <see cref="IClassificationType"/> object for the XmlName element.
		/// </summary>
		IClassificationType XmlName { get; }

		/// <summary>
		/// Gets the <see cref="IClassificationType"/> object for the XmlProcessingInstruction element.
		/// </summary>
		IClassificationType XmlProcessingInstruction { get; }
	}
}
