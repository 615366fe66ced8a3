namespace QuaneniaSoftware.Internal {
	using System;
	using System.Reflection;

	/// <summary>
	/// Binds static delegate fields of a type to methods resolved from this assembly's module.
	/// </summary>
	internal class DelegateBinder {
		
		internal static Module currentModule;

		internal delegate void NotifyHandler(object o);

		internal static void BindDelegates(int typemdt)
		{
			// typemdt is a TypeDef row number; adding 0x2000000 turns it into a metadata token for
			// that row.
			Type type = currentModule.ResolveType(0x2000000 + typemdt);  // mdtTypeDef
			var bridgeDelegateFields = type.GetFields();
			for (int i = 0; i < bridgeDelegateFields.Length; i++)
			{
				// Each method token comes from its field's token, so field and method metadata
				// rows must stay paired.
				var methodInfo = (MethodInfo)currentModule.ResolveMethod(bridgeDelegateFields[i].MetadataToken + 0x6000000);  // mdtMethodDef
				// SetValue with null works only for static fields.
				bridgeDelegateFields[i].SetValue(null, Delegate.CreateDelegate(type, methodInfo));
			}
		}

		public DelegateBinder()
		{
		}

		static DelegateBinder()
		{
			currentModule = typeof(DelegateBinder).Assembly.ManifestModule;
		}
	}
}
