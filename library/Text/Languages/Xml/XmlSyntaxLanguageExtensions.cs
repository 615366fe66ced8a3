using System;
using QuaneniaSoftware.Text.Languages.Xml;

namespace QuaneniaSoftware.Text.Languages.Xml
{
	/// <summary>
	/// Defines extensions to <see cref="ISyntaxLanguage"/> related to XML.
	/// </summary>
	public static class XmlSyntaxLanguageExtensions
	{
		#region XmlEndTagAutoCompleter

		/// <summary>
		/// Returns an <see cref="IXmlEndTagAutoCompleter"/> that can auto-complete end tags as the user types.
		/// </summary>
		public static IXmlEndTagAutoCompleter GetXmlEndTagAutoCompleter(this ISyntaxLanguage language)
		{
			// Each accessor rejects a null language first, so a missing language shows up here
			// instead of as a null dereference inside the service lookup.
			if (language == null)
				throw new ArgumentNullException("language");

			// The service is looked up by type, so only one end-tag auto-completer can be attached
			// to a language at a time.
			return language.GetService<IXmlEndTagAutoCompleter>();
		}

		/// <summary>
		/// Registers the <see cref="IXmlEndTagAutoCompleter"/> for use as the user types.
		/// </summary>
		public static void RegisterXmlEndTagAutoCompleter(this ISyntaxLanguage language, IXmlEndTagAutoCompleter value)
		{
			if (language == null)
				throw new ArgumentNullException("language");

			// Registration is keyed by the interface type; a later call for the same type targets
			// the same slot as the earlier one.
			language.RegisterService<IXmlEndTagAutoCompleter>(value);
		}

		/// <summary>
		/// Removes the registered <see cref="IXmlEndTagAutoCompleter"/> so that it will not be used as the user types.
		/// </summary>
		public static void UnregisterXmlEndTagAutoCompleter(this ISyntaxLanguage language)
		{
			if (language == null)
				throw new ArgumentNullException("language");

			// After this, GetXmlEndTagAutoCompleter no longer finds the auto-completer that was
			// registered for this language.
			language.UnregisterService<IXmlEndTagAutoCompleter>();
		}

		#endregion

		#region XmlSchemaResolver

		/// <summary>
		/// Returns an <see cref="IXmlSchemaResolver"/> that can provide related schemas on demand.
		/// </summary>
		public static IXmlSchemaResolver GetXmlSchemaResolver(this ISyntaxLanguage language)
		{
			if (language == null)
				throw new ArgumentNullException("language");

			// The schema resolver is kept under its own interface type, so it is attached and
			// removed separately from the validator and the auto-completer.
			return language.GetService<IXmlSchemaResolver>();
		}

		/// <summary>
		/// Registers an <see cref="IXmlSchemaResolver"/> that can provide related schemas on demand.
		/// </summary>
		public static void RegisterXmlSchemaResolver(this ISyntaxLanguage language, IXmlSchemaResolver value)
		{
			if (language == null)
				throw new ArgumentNullException("language");

			language.RegisterService<IXmlSchemaResolver>(value);
		}

		/// <summary>
		/// Removes the registered <see cref="IXmlSchemaResolver"/> that provides related schemas on demand.
		/// </summary>
		public static void UnregisterXmlSchemaResolver(this ISyntaxLanguage language)
		{
			if (language == null)
				throw new ArgumentNullException("language");

			language.UnregisterService<IXmlSchemaResolver>();
		}

		#endregion

		#region XmlValidator

		/// <summary>
		/// Returns an <see cref="IXmlValidator"/> that can perform related validation.
		/// </summary>
		public static IXmlValidator GetXmlValidator(this ISyntaxLanguage language)
		{
			if (language == null)
				throw new ArgumentNullException("language");

			// The validator has its own slot as well, so removing the schema resolver leaves a
			// registered validator in place.
			return language.GetService<IXmlValidator>();
		}

		/// <summary>
		/// Registers an <see cref="IXmlValidator"/> that can perform related validation.
		/// </summary>
		public static void RegisterXmlValidator(this ISyntaxLanguage language, IXmlValidator value)
		{
			if (language == null)
				throw new ArgumentNullException("language");

			language.RegisterService<IXmlValidator>(value);
		}

		/// <summary>
		/// Removes the registered <see cref="IXmlValidator"/> that performs related validation.
		/// </summary>
		public static void UnregisterXmlValidator(this ISyntaxLanguage language)
		{
			if (language == null)
				throw new ArgumentNullException("language");

			language.UnregisterService<IXmlValidator>();
		}

		#endregion
	}
}
