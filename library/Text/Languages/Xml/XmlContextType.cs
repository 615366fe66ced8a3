namespace QuaneniaSoftware.Text.Languages.Xml
{
	/// <summary>
	/// Specifies the kind of position an XML context is at. Some states go by two names.
	/// </summary>
	public enum XmlContextType
	{
		/// <summary>No context was found.</summary>
		None,

		/// <summary>In element content, or elsewhere outside markup.</summary>
		Default,

		/// <summary>At the name of a start tag.</summary>
		StartTagName,

		/// <summary>At the name of an end tag.</summary>
		EndTagName,

		/// <summary>At an attribute name in a start tag.</summary>
		StartTagAttributeName,

		/// <summary>In an attribute value.</summary>
		StartTagAttributeValue,

		/// <summary>In an attribute value whose attribute name could not be found.</summary>
		AttributeValueNotCaptured,

		/// <summary>Elsewhere in a start tag.</summary>
		StartTagOther,

		/// <summary>The same as <see cref="Default"/>.</summary>
		InsideElement = Default,

		/// <summary>The same as <see cref="StartTagName"/>.</summary>
		InvalidOpenElement = StartTagName,

		/// <summary>The same as <see cref="StartTagName"/>.</summary>
		Element = StartTagName,

		/// <summary>The same as <see cref="EndTagName"/>.</summary>
		InvalidCloseElement = EndTagName,

		/// <summary>The same as <see cref="StartTagAttributeName"/>.</summary>
		InsideAttribute = StartTagAttributeName,

		/// <summary>The same as <see cref="StartTagAttributeName"/>.</summary>
		Attribute = StartTagAttributeName,

		/// <summary>The same as <see cref="StartTagAttributeValue"/>.</summary>
		InsideAttributeValue = StartTagAttributeValue,
	}
}
