using QuaneniaSoftware.Products.SyntaxEditor.Addons.Xml;

namespace QuaneniaSoftware.Products.SyntaxEditor.Addons.Xml
{
	public sealed class AssemblyInfo : QuaneniaSoftware.Products.AssemblyInfo
	{
		private static AssemblyInfo singletonInstance;

		private AssemblyInfo()
		{
		}

		public static AssemblyInfo Instance
		{
			get
			{
				if ((object)AssemblyInfo.singletonInstance == null)
				{
					AssemblyInfo.singletonInstance = new AssemblyInfo();
				}
				return AssemblyInfo.singletonInstance;
			}
		}

		public override AssemblyLicenseType LicenseType
		{
			get {
				return (AssemblyLicenseType)4;
			}
		}

		public override AssemblyPlatform Platform
		{
			get {
				return AssemblyPlatform.WinForms;
			}
		}

		public sealed override string ProductCode
		{
			get {
				return "NETF30PMVG2015";
			}
		}

		public sealed override int ProductId
		{
			get {
				return 4096;
			}
		}
	}
}
