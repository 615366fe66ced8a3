// The host's part: an XML file in the SyntaxEditor stand-in, with the XML language add-on, a
// schema resolver and a validator registered; prints the errors, the outlining ranges and, at a
// caret offset, the context, the completion items and the quick info.
using System;
using System.IO;
using System.Linq;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Text.Languages.Xml;
using QuaneniaSoftware.Text.Languages.Xml.Ast.Implementation;
using QuaneniaSoftware.Text.Languages.Xml.Implementation;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.Outlining;

public static class Program
{
	public static int Main(string[] args)
	{
		// The default sample.xml and sample.xsd are looked up in the directory of the running
		// assembly.
		string here = Path.GetDirectoryName(typeof(Program).Assembly.Location);
		// Arguments are sorted by their shape, not their position. The first one that neither ends
		// in ".xsd" nor parses as an integer is the XML path. So "a.xml 42 b.xsd" gives xml
		// "a.xml", schema "b.xsd" and offset "42", and an XML file named "12" would be taken as
		// the offset.
		string xmlPath = args.FirstOrDefault(a => !a.EndsWith(".xsd", StringComparison.OrdinalIgnoreCase) && !int.TryParse(a, out _)) ?? Path.Combine(here, "sample.xml");
		string schemaPath = args.FirstOrDefault(a => a.EndsWith(".xsd", StringComparison.OrdinalIgnoreCase)) ?? Path.Combine(here, "sample.xsd");
		string offsetArgument = args.FirstOrDefault(a => int.TryParse(a, out _));

		var language = new XmlSyntaxLanguage();
		var resolver = new XmlSchemaResolver();
		resolver.LoadSchemaFromFile(schemaPath);
		// The default namespace is the namespace of the schema's first global element, or null
		// when the schema has no global elements.
		resolver.DefaultNamespace = resolver.GetGlobalSchemaElements().Select(e => e.QualifiedName.Namespace).FirstOrDefault();
		language.RegisterXmlSchemaResolver(resolver);
		language.RegisterXmlValidator(new XmlValidator());

		var editor = new SyntaxEditor(new CodeDocument(File.ReadAllText(xmlPath)) { Language = language });
		var snapshot = editor.Document.CurrentSnapshot;
		// The cast expects the XML language to have produced parse data of this interface type.
		var parseData = (IXmlParseData)editor.Document.ParseData;
		Console.WriteLine("File: " + xmlPath + " (schema " + Path.GetFileName(schemaPath) + ")");

		Console.WriteLine("Well-formed: " + parseData.IsWellFormed + "; errors:");
		foreach (var error in parseData.Errors)
			Console.WriteLine("  " + Describe(error.PositionRange) + "  " + error.Description);

		Console.WriteLine("Outlining:");
		foreach (var node in language.GetService<IOutliner>().GetOutliningSource(snapshot).GetNodes())
			Console.WriteLine("  " + Describe(node.SnapshotRange) + "  collapsed: " + node.CollapsedContent);

		// The caret goes where it is asked, else at the start of the root element's content
		int offset = (offsetArgument != null) ? int.Parse(offsetArgument) : FirstContentOffset(parseData);
		// The offset is clamped into 0..snapshot.Length. For example, -5 becomes 0, and 9999 on a
		// 300-character text becomes 300.
		offset = Math.Max(0, Math.Min(offset, snapshot.Length));
		var view = editor.ActiveView;
		view.Select(offset, offset);
		// The selection is empty, so its end offset is the clamped offset.
		var context = new XmlContextFactory().CreateContext(view.Selection.EndSnapshotOffset);
		// A null hierarchy is replaced with an empty array so the join prints nothing instead of
		// failing.
		Console.WriteLine("At offset " + offset + " (" + Describe(new TextSnapshotRange(snapshot, offset)) + "): " + context.Type
			+ ", elements " + string.Join("/", (context.ElementHierarchy ?? new IXmlElementContext[0]).Select(e => e.Name))
			+ (context.TargetElement != null ? ", target element " + context.TargetElement.Name : string.Empty)
			+ (context.TargetAttribute != null ? ", target attribute " + context.TargetAttribute.Name : string.Empty));

		view.RequestCompletionSession();
		// The completion session, if any, is found among the open IntelliPrompt sessions after the
		// request; with none, "(none)" is printed.
		var completion = editor.IntelliPrompt.Sessions.OfType<CompletionSession>().FirstOrDefault();
		Console.WriteLine("Completion: " + ((completion != null) ? string.Join(", ", completion.Items.Select(i => i.AutoCompletePreText)) : "(none)"));
		// The completion session is cancelled before quick info is requested at the same offset.
		completion?.Cancel();

		view.RequestQuickInfoSession(offset);
		var quickInfo = editor.IntelliPrompt.Sessions.OfType<QuickInfoSession>().FirstOrDefault();
		Console.WriteLine("Quick info: " + ((quickInfo != null) ? quickInfo.Content : "(none)"));
		return 0;
	}

	private static int FirstContentOffset(IXmlParseData parseData)
	{
		// The root is the first Element node of the compilation unit; it is null when the AST is
		// not a CompilationUnit.
		var root = (parseData.Ast as CompilationUnit)?.Nodes.OfType<Element>().FirstOrDefault();
		// With no root, or a root without content, the caret falls back to offset 0.
		return ((root != null) && (root.Content != null)) ? root.Content.StartOffset.Value : 0;
	}

	private static string Describe(TextPositionRange range)
	{
		return (range.StartPosition.Line + 1) + ":" + (range.StartPosition.Character + 1) + "-" + (range.EndPosition.Line + 1) + ":" + (range.EndPosition.Character + 1);
	}

	private static string Describe(TextSnapshotRange range)
	{
		// The snapshot converts both offsets to line and character positions before they are
		// formatted.
		return Describe(new TextPositionRange(range.Snapshot.OffsetToPosition(range.StartOffset), range.Snapshot.OffsetToPosition(range.EndOffset)));
	}
}
