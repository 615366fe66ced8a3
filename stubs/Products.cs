// Stand-in for the host's product-info and resource bases, its hidden-string helpers and its
// start-up hook. Plain replacements; nothing here checks or grants a licence.
namespace QuaneniaSoftware.Products
{
	using System.Collections.Generic;
	using System.Globalization;
	using System.Resources;

	public enum AssemblyLicenseType { }

	public enum AssemblyPlatform { WinForms }

	/// <summary>Describes a product assembly.</summary>
	public abstract class AssemblyInfo
	{
		public abstract AssemblyLicenseType LicenseType { get; }
		public abstract AssemblyPlatform Platform { get; }
		public abstract string ProductCode { get; }
		public abstract int ProductId { get; }
	}

	/// <summary>Looks strings up in a resource manager, with custom strings taking precedence.</summary>
	public abstract class SRBase
	{
		private readonly Dictionary<string, string> customStrings = new Dictionary<string, string>();

		public abstract ResourceManager ResourceManager { get; }

		protected void ClearCustomStringsCore() { lock (customStrings) customStrings.Clear(); }

		protected bool ContainsCustomStringCore(string name) { lock (customStrings) return customStrings.ContainsKey(name); }

		protected string GetCustomStringCore(string name)
		{
			lock (customStrings) return customStrings.TryGetValue(name, out string value) ? value : null;
		}

		protected string GetStringCore(string name, object[] args)
		{
			string text = GetCustomStringCore(name) ?? ResourceManager.GetString(name, CultureInfo.CurrentUICulture);
			return (text != null && args != null && args.Length > 0) ? string.Format(CultureInfo.CurrentCulture, text, args) : text;
		}

		protected void RemoveCustomStringCore(string name) { lock (customStrings) customStrings.Remove(name); }

		protected void SetCustomStringCore(string name, string value) { lock (customStrings) customStrings[name] = value; }
	}

	/// <summary>The resource base of the text-framework add-ons.</summary>
	public abstract class SRTextBase : SRBase
	{
	}
}

namespace QuaneniaSoftware.Products.Text.LLParser
{
	using System.Globalization;

	public enum SRName
	{
		/// <summary>Formats an expected item; the item handed in is already a whole sentence.</summary>
		ExpectedItem = 33,
	}

	/// <summary>The LL parser's own messages; only the one the add-on asks for.</summary>
	public static class SR
	{
		public static string GetString(SRName name, params object[] args)
		{
			string text = (name == SRName.ExpectedItem) ? "{0}" : name.ToString();
			return string.Format(CultureInfo.CurrentCulture, text, args ?? new object[0]);
		}
	}
}

namespace QuaneniaSoftware.Internal
{
	/// <summary>Stand-in for the shipped build's hidden-string table: every key gives an empty string.</summary>
	public static class StringLookup
	{
		public static string SrK(int key) { return string.Empty; }
	}

	/// <summary>Stand-in for the shipped build's hidden-string table: every key gives an empty string.</summary>
	public static class ResourceStrings
	{
		public static string AyI(int key) { return string.Empty; }
	}

}

namespace QuaneniaSoftware
{
	/// <summary>Stand-in for the shipped build's start-up hook, which these sources do not show; it does nothing.</summary>
	public static class Bootstrap
	{
		public static void Initialize() { }
	}
}
