// Stand-in for the host's highlighting: classification types and the styles they are drawn with.
namespace QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting
{
	using System.Collections.Generic;
	using System.Drawing;
	using QuaneniaSoftware.Text;
	using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting.Implementation;

	/// <summary>
	/// Only the foreground colour is modelled here, unlike the library's styles, which also carry a
	/// background colour and font settings such as bold and italic.
	/// </summary>
	public interface IHighlightingStyle
	{
		Color? Foreground { get; }
	}

	public interface IHighlightingStyleRegistry
	{
		IEnumerable<IClassificationType> ClassificationTypes { get; }
		IHighlightingStyle this[IClassificationType classificationType] { get; }
		IClassificationType GetClassificationType(string key);
		void Register(IClassificationType classificationType, IHighlightingStyle style);
	}

	/// <summary>The registry shared by everything that is given none of its own.</summary>
	public static class AmbientHighlightingStyleRegistry
	{
		public static IHighlightingStyleRegistry Instance { get; } = new HighlightingStyleRegistry();
	}
}

namespace QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting.Implementation
{
	using System.Collections.Generic;
	using System.Drawing;
	using QuaneniaSoftware.Text;

	public class HighlightingStyle : IHighlightingStyle
	{
		public HighlightingStyle(Color foreground) { Foreground = foreground; }

		public Color? Foreground { get; set; }
	}

	public class HighlightingStyleRegistry : IHighlightingStyleRegistry
	{
		private readonly Dictionary<string, IClassificationType> types = new Dictionary<string, IClassificationType>();
		private readonly Dictionary<string, IHighlightingStyle> styles = new Dictionary<string, IHighlightingStyle>();

		public IEnumerable<IClassificationType> ClassificationTypes => types.Values;

		public IHighlightingStyle this[IClassificationType classificationType] {
			get { return ((classificationType != null) && styles.TryGetValue(classificationType.Key, out var style)) ? style : null; }
		}

		public IClassificationType GetClassificationType(string key)
		{
			return types.TryGetValue(key, out var type) ? type : null;
		}

		public void Register(IClassificationType classificationType, IHighlightingStyle style)
		{
			types[classificationType.Key] = classificationType;
			styles[classificationType.Key] = style;
		}
	}
}
