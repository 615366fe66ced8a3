/*
 * Splits the text of a stored snapshot range at its first colon into a trimmed local name and a
 * trimmed namespace prefix. SetNameRange must be called before Name or GetNamespacePrefix is read.
 */
namespace QuaneniaSoftware.Internal
{

	using System;
	using QuaneniaSoftware;
	using QuaneniaSoftware.Text;
	using QuaneniaSoftware.Text.Languages;
	using QuaneniaSoftware.Text.Languages.Xml;

	internal class ElementName
	{

		private TextSnapshotRange nameRange;

		public string Name {
			get {
				string text;
				// Null or empty text gives null. For "xs:element", the part after the first colon
				// gives "element". Text without a colon is returned whole, trimmed.
				if (((text = GetNameRange().Text) != null) && !(text.Length == 0))
				{
					int colonIndex = text.IndexOf(":", StringComparison.Ordinal);
					if (colonIndex != -1)
						return text.Substring(colonIndex + 1).Trim();
					return text.Trim();
				}
				return null;
			}
		}

		public TextSnapshotRange GetNameRange()
		{
			return nameRange;
		}

		public void SetNameRange(TextSnapshotRange value)
		{
			nameRange = value;
		}

		public string GetNamespacePrefix()
		{
			string text;
			if (((text = GetNameRange().Text) != null) && !(text.Length == 0))
			{
				int colonIndex = text.IndexOf(":", StringComparison.Ordinal);
				// Without a colon there is no prefix, so the method falls through to null.
				if (colonIndex != -1)
					return text.Substring(0, colonIndex).Trim();
			}
			return null;
		}

		public override string ToString()
		{
			return "AttributeName = \"" + Name + "\"";
		}

	}

}
