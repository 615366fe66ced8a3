using System;
using System.Linq;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Text.Languages.Xml;
using QuaneniaSoftware.Text.Languages.Xml.Implementation;
using QuaneniaSoftware.Text.Parsing;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.Outlining;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using Xunit;
using Xunit.Abstractions;

public class OutliningTests
{
	private readonly ITestOutputHelper output;
	public OutliningTests(ITestOutputHelper output) { this.output = output; }

	private void Dump(IAstNode n, string indent)
	{
		output.WriteLine(indent + n + " " + n.Id + " " + (n is QuaneniaSoftware.Text.Languages.Xml.Ast.Implementation.Element e ? e.Name + " end=" + e.EndTag : ""));
		foreach (var c in n.Children) Dump(c, indent + "  ");
	}

	[Theory]
	[InlineData("<p:r a='1'>\n <b>t</b>\n <c/><d> </d><e></e>\n</p:r>")]
	[InlineData("<r>\n <u><i>t</i>\n</r>")]
	[InlineData("<r><i>t</i></r>\n<s>x</s>")]
	public void Probe(string text)
	{
		var language = new XmlSyntaxLanguage();
		var doc = new CodeDocument(text) { Language = language };
		var pd = (IXmlParseData)doc.ParseData;
		Dump(pd.Ast, "");
		foreach (var err in pd.Errors) output.WriteLine(err.Description);
		var src = language.GetService<IOutliner>().GetOutliningSource(doc.CurrentSnapshot);
		foreach (var node in src.GetNodes())
			output.WriteLine(node.SnapshotRange + " [" + node.SnapshotRange.Text + "] " + node.Definition.GetType().Name + " " + node.Definition.IsImplementation + " '" + node.CollapsedContent + "'");
		var nav = language.GetService<INavigableSymbolProvider>();
		for (int o = 0; o <= text.Length; o += 3) {
			var set = nav.GetSymbols(NavigableRequestContexts.NavigableSymbolSelector, new TextSnapshotOffset(doc.CurrentSnapshot, o), null);
			output.WriteLine(o + ": " + string.Join(" | ", set.Select(s => s.HierarchyLevel + ":" + s + "@" + s.NavigationSnapshotOffset + " " + s.SnapshotRange)));
		}
	}
}
