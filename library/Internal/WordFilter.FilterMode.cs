namespace QuaneniaSoftware.Internal
{
	internal partial class WordFilter
	{
		/// <summary>
		/// Specifies how a <see cref="WordFilter"/> treats its words.
		/// </summary>
		private enum FilterMode
		{
			/// <summary>Every word is allowed.</summary>
			All,

			/// <summary>Every word but the listed ones is allowed.</summary>
			Exclude,

			/// <summary>Only the listed words are allowed.</summary>
			Include,
		}
	}
}
