namespace QuaneniaSoftware.Internal
{
	/// <summary>
	/// Represents the outlining node definition for top-level XML elements.
	/// </summary>
	internal class TopLevelOutliningNodeDefinition : XmlOutliningNodeDefinition {

		/// <summary>
		/// Initializes a new instance of the <see cref="TopLevelOutliningNodeDefinition"/> class.
		/// </summary>
		public TopLevelOutliningNodeDefinition() {
			Bootstrap.Initialize();
			// Top-level elements get a separate definition so their outlines are not treated as
			// implementation regions.
			this.IsImplementation = false;
		}

	}
}
