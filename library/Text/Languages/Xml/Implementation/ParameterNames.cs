namespace QuaneniaSoftware.Text.Languages.Xml.Implementation
{
	/// <summary>
	/// Holds the parameter names that argument exceptions report.
	/// </summary>
	internal static class ParameterNames
	{
		public const string Request = "request";
		public const string State = "state";
	}
}
