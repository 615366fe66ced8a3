#define CODE_ANALYSIS

using QuaneniaSoftware.Products.SyntaxEditor.Addons.Xml;

namespace QuaneniaSoftware.Products.SyntaxEditor.Addons.Xml
{
	[System.Diagnostics.DebuggerNonUserCode]
	[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
	public class Resources
	{

		private static System.Resources.ResourceManager resourceMan;

		private static System.Globalization.CultureInfo resourceCulture;

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal Resources()
		{
		}

		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					resourceMan = new System.Resources.ResourceManager("QuaneniaSoftware.Products.SyntaxEditor.Addons.Xml.Resources", typeof(Resources).Assembly);
				}
				return resourceMan;
			}
		}

		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public static System.Globalization.CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}

		public static string IntelliPromptPopupContentAncestorElementHierarchy
		{
			get
			{
				return ResourceManager.GetString("IntelliPromptPopupContentAncestorElementHierarchy", resourceCulture);
			}
		}

		public static string IntelliPromptPopupContentAttribute
		{
			get
			{
				return ResourceManager.GetString("IntelliPromptPopupContentAttribute", resourceCulture);
			}
		}

		public static string IntelliPromptPopupContentCDataSection
		{
			get
			{
				return ResourceManager.GetString("IntelliPromptPopupContentCDataSection", resourceCulture);
			}
		}

		public static string IntelliPromptPopupContentComment
		{
			get
			{
				return ResourceManager.GetString("IntelliPromptPopupContentComment", resourceCulture);
			}
		}

		public static string IntelliPromptPopupContentElement
		{
			get
			{
				return ResourceManager.GetString("IntelliPromptPopupContentElement", resourceCulture);
			}
		}

		public static string IntelliPromptPopupContentFacet
		{
			get
			{
				return ResourceManager.GetString("IntelliPromptPopupContentFacet", resourceCulture);
			}
		}

		public static string IntelliPromptPopupContentNamespace
		{
			get
			{
				return ResourceManager.GetString("IntelliPromptPopupContentNamespace", resourceCulture);
			}
		}

		public static string IntelliPromptPopupContentNamespacePrefix
		{
			get
			{
				return ResourceManager.GetString("IntelliPromptPopupContentNamespacePrefix", resourceCulture);
			}
		}

		public static string IntelliPromptPopupContentParentElement
		{
			get
			{
				return ResourceManager.GetString("IntelliPromptPopupContentParentElement", resourceCulture);
			}
		}
	}
}
