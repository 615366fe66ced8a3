/*
 * Provides static access to the add-on's localized strings. Every static member forwards to one
 * lazily created instance, and the SRBase methods do the work. The ResourceManager override points
 * those lookups at the strongly typed Resources class's manager. The Set/Remove/Clear/Contains
 * methods manage custom strings kept by the base class.
 */
using QuaneniaSoftware.Products.SyntaxEditor.Addons.Xml;

namespace QuaneniaSoftware.Products.SyntaxEditor.Addons.Xml
{
	public sealed class SR : SRBase
	{
		private static volatile SR instance;

		private SR() 
		{
		}

		private static SR Instance
		{
			get
			{
				if (object.ReferenceEquals(instance, null))
				{
					instance = new SR();
				}
				return instance;
			}
		}

		public static void ClearCustomStrings()
		{
			Instance.ClearCustomStringsCore();
		}

		public static bool ContainsCustomString(string name)
		{
			return Instance.ContainsCustomStringCore(name);
		}

		public static string GetCustomString(string name)
		{
			return Instance.GetCustomStringCore(name);
		}

		public static string GetString(string name)
		{
			// Passing null arguments asks the base for the plain string with no formatting.
			return Instance.GetStringCore(name, null);
		}

		public static string GetString(SRName name)
		{
			// The enum member's name is the resource key, so
			// SRName.IntelliPromptPopupContentElement looks up "IntelliPromptPopupContentElement",
			// matching the key the Resources class uses.
			return SR.GetString(name.ToString());
		}

		public static string GetString(string name, params object[] args)
		{
			return Instance.GetStringCore(name, args);
		}

		public static string GetString(SRName name, params object[] args)
		{
			return SR.GetString(name.ToString(), args);
		}

		public static void RemoveCustomString(string name)
		{
			Instance.RemoveCustomStringCore(name);
		}

		public override System.Resources.ResourceManager ResourceManager
		{
			get {
				return Resources.ResourceManager;
			}
		}

		public static void SetCustomString(string name, string value)
		{
			Instance.SetCustomStringCore(name, value);
		}
	}
}
