// Stand-in for the host's drawing helpers: a colour that can be written as a web colour.
namespace QuaneniaSoftware.UI.WinForms.Drawing
{
	using System.Drawing;

	public struct UIColor
	{
		public UIColor(Color color) { Color = color; }

		public Color Color { get; }

		/// <summary>Returns the colour as <c>#RRGGBB</c>.</summary>
		public string ToWebColor() { return "#" + Color.R.ToString("X2") + Color.G.ToString("X2") + Color.B.ToString("X2"); }

		public static implicit operator UIColor(Color color) { return new UIColor(color); }
	}
}
