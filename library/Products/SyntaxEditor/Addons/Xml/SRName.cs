namespace QuaneniaSoftware.Products.SyntaxEditor.Addons.Xml
{
	/// <summary>
	/// Names the string resources of this assembly; each name is the key of a resource.
	/// </summary>
	public enum SRName
	{
		IntelliPromptPopupContentAncestorElementHierarchy,
		IntelliPromptPopupContentAttribute,
		IntelliPromptPopupContentCDataSection,
		IntelliPromptPopupContentComment,
		IntelliPromptPopupContentElement,
		IntelliPromptPopupContentFacet,
		IntelliPromptPopupContentNamespace,
		IntelliPromptPopupContentNamespacePrefix,
		IntelliPromptPopupContentParentElement,
	}
}
