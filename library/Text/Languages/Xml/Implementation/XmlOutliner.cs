namespace QuaneniaSoftware.Text.Languages.Xml.Implementation
{
	using System.Diagnostics.CodeAnalysis;
	using QuaneniaSoftware.Internal;
	using QuaneniaSoftware.Text.Parsing;
	using QuaneniaSoftware.Text.Parsing.LLParser;
	using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.Outlining;
	using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.Outlining.Implementation;

	/// <summary>
	/// Provides outlining support for XML markup.
	/// </summary>
	public class XmlOutliner : IOutliner {

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlOutliner"/> class.
		/// </summary>
		public XmlOutliner() {
			// Initialization runs before any outlining source is created.
			Bootstrap.Initialize();
		}

		/// <summary>
		/// Gets an <see cref="IOutliningSource"/> instance for the specified snapshot.
		/// </summary>
		/// <param name="snapshot">The snapshot for which to retrieve the outlining source.</param>
		/// <returns>An <see cref="IOutliningSource"/> instance if outlining supported for the specified snapshot; otherwise, <see langword="null"/>.</returns>
		public IOutliningSource GetOutliningSource(ITextSnapshot snapshot) {
			if (snapshot != null) {
				var document = snapshot.Document as ICodeDocument;
				var parseData = ((document != null) ? document.ParseData as IXmlParseData : null);
				if (parseData != null) {
					var source = new XmlOutliningSource(parseData);
					// Parse data can belong to an older snapshot, so the ranges are moved to the
					// requested one.
					source.TranslateTo(snapshot);
					return source;
				}
			}

			return null;
		}

		/// <summary>
		/// Gets a value indicating when the outline source object should automatically update.
		/// </summary>
		public AutomaticOutliningUpdateTrigger UpdateTrigger {
			// Outlining is rebuilt whenever new parse data arrives, not on each text change.
			get { return AutomaticOutliningUpdateTrigger.ParseDataChanged; }
		}

	}
}
