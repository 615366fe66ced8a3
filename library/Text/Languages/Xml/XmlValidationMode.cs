namespace QuaneniaSoftware.Text.Languages.Xml
{
	/// <summary>
	/// Specifies what an XML validator validates against.
	/// </summary>
	public enum XmlValidationMode
	{
		/// <summary>The schemas of the language's schema resolver; DTDs are ignored.</summary>
		Schema,

		/// <summary>The document's DTD.</summary>
		Dtd,

		/// <summary>The schemas of the language's schema resolver, with the document's DTD processed.</summary>
		SchemaWithDtd,
	}
}
