namespace QuaneniaSoftware.Products.Text.Addons.Xml {
	/// <summary>
	///   A strongly-typed resource class, for looking up localized strings, etc.
	/// </summary>
	public sealed class SR : SRTextBase {
		
		private static volatile SR _staticInstance;
		
		private SR() {
		}
		
		/// <summary>
		///   Gets the static instance of this class.
		/// </summary>
		private static SR StaticInstance {
			get {
				if ((_staticInstance == null)) {
					_staticInstance = new SR();
				}
				return _staticInstance;
			}
		}
		
		/// <summary>
		///   Clears the custom string cache.
		/// </summary>
		public static void ClearCustomStrings() {
			StaticInstance.ClearCustomStringsCore();
		}
		
		/// <summary>
		///   Determines whether a custom string exists in the custom string cache.
		/// </summary>
		public static bool ContainsCustomString(string name) {
			return StaticInstance.ContainsCustomStringCore(name);
		}
		
		/// <summary>
		///   Gets a custom string.  Null is returned if the string does not exist.
		/// </summary>
		public static string GetCustomString(string name) {
			return StaticInstance.GetCustomStringCore(name);
		}
		
		/// <summary>
		///   Looks up a localized string.
		/// </summary>
		public static string GetString(string name) {
			return StaticInstance.GetStringCore(name, null);
		}
		
		/// <summary>
		///   Looks up a localized string.
		/// </summary>
		public static string GetString(SRName name) {
			return GetString(name.ToString());
		}
		
		/// <summary>
		///   Looks up a localized string and formats it using the specified parameters.
		/// </summary>
		public static string GetString(string name, params object[] args) {
			return StaticInstance.GetStringCore(name, args);
		}
		
		/// <summary>
		///   Looks up a localized string and formats it using the specified parameters.
		/// </summary>
		public static string GetString(SRName name, params object[] args) {
			return GetString(name.ToString(), args);
		}
		
		/// <summary>
		///   Removes a custom string from the custom string cache.
		/// </summary>
		public static void RemoveCustomString(string name) {
			StaticInstance.RemoveCustomStringCore(name);
		}
		
		/// <summary>
		///   Gets the resource manager used internally.
		/// </summary>
		public override global::System.Resources.ResourceManager ResourceManager {
			get {
				return Resources.ResourceManager;
			}
		}
		
		/// <summary>
		///   Sets a custom string in the custom string cache.
		/// </summary>
		public static void SetCustomString(string name, string value) {
			StaticInstance.SetCustomStringCore(name, value);
		}
	}
}
