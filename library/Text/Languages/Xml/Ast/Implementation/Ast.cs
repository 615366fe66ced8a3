namespace QuaneniaSoftware.Text.Languages.Xml.Ast.Implementation {
	using System;
	using System.ComponentModel;
	using System.Collections.Generic;
	using System.Linq;
	using QuaneniaSoftware.Text.Parsing;
	using QuaneniaSoftware.Text.Parsing.Implementation;

	// ElementContent
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "14.1.602.0")]
	public class ElementContent : AstNodeBase {
		
		private IList<IAstNode> _children;
		
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ElementContent"/> class.
		/// </summary>
		public ElementContent() {
		}

		#endregion

		#region Id

		/// <summary>
		/// Gets the AST node ID, which is unique within an <see cref="XmlLanguage"/> instance.
		/// </summary>
		/// <value>
		/// An <see cref="Int32"/> that stores the AST node ID, which is unique within an <see cref="XmlLanguage"/> instance.
		/// </value>
		public override Int32 Id { get { return XmlAstNodeId.ElementContent; } }
		#endregion

		#region Nodes

		/// <summary>
		/// Gets the nodes.
		/// </summary>
		/// <value>
		/// A <see cref="IList{T}"/> of <see cref="IAstNode"/> objects that specify the nodes.
		/// </value>
		public IList<IAstNode> Nodes {
			get {
				if (_children == null) _children = new List<IAstNode>();
					return _children;
			}
		}

		/// <summary>
		/// Gets a value indicating whether there is at least 1 Nodes.
		/// </summary>
		/// <value>
		/// <c>true</c> if there is at least 1 Nodes; otherwise, <c>false</c>.
		/// </value>
		public Boolean HasNodes {
			get {
				return ((_children != null)
					 && (_children.Count > 0));
			}
		}
		#endregion

		#region GetChildrenEnumerator

		/// <summary>
		/// Returns an enumerator that can be used to enumerate the current node's children.
		/// </summary>
		/// <returns>
		/// An <see cref="IEnumerator{T}"/> that can be used to enumerate the current node's children.
		/// </returns>
		protected override IEnumerator<IAstNode> GetChildrenEnumerator() {
			IEnumerator<IAstNode> baseEnumerator = base.GetChildrenEnumerator();
			if (baseEnumerator != null) {
				while (baseEnumerator.MoveNext()) {
					yield return baseEnumerator.Current;
				}
			}
			if (_children != null) {
				foreach (IAstNode child in _children) {
					if (child != null) {
						yield return child;
					}
				}
			}
		}

		#endregion


	}

	// EndTag
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "14.1.602.0")]
	public class EndTag : AstNodeBase {
		
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="EndTag"/> class.
		/// </summary>
		public EndTag() {
		}

		#endregion

		#region Id

		/// <summary>
		/// Gets the AST node ID, which is unique within an <see cref="XmlLanguage"/> instance.
		/// </summary>
		/// <value>
		/// An <see cref="Int32"/> that stores the AST node ID, which is unique within an <see cref="XmlLanguage"/> instance.
		/// </value>
		public override Int32 Id { get { return XmlAstNodeId.EndTag; } }
		#endregion


	}

	// ProcessingInstruction
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "14.1.602.0")]
	public class ProcessingInstruction : AstNodeBase {
		
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ProcessingInstruction"/> class.
		/// </summary>
		public ProcessingInstruction() {
		}

		#endregion

		#region Id

		/// <summary>
		/// Gets the AST node ID, which is unique within an <see cref="XmlLanguage"/> instance.
		/// </summary>
		/// <value>
		/// An <see cref="Int32"/> that stores the AST node ID, which is unique within an <see cref="XmlLanguage"/> instance.
		/// </value>
		public override Int32 Id { get { return XmlAstNodeId.ProcessingInstruction; } }
		#endregion


	}
	
	// XmlAstNodeId
	/// <summary>
	/// Provides AST node IDs, which are unique within an <see cref="XmlLanguage"/> instance.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "14.1.602.0")]
	public class XmlAstNodeId : AstNodeIdProviderBase {
		/// <summary>An ID for the CData section node.</summary>
		[Description("CData section")]
		public const Int32 CDataSection = 15001;

		/// <summary>An ID for the comment node.</summary>
		[Description("Comment")]
		public const Int32 Comment = 15002;

		/// <summary>An ID for the compilation unit node.</summary>
		[Description("Compilation unit")]
		public const Int32 CompilationUnit = 15000;

		/// <summary>An ID for the declaration node.</summary>
		[Description("Declaration")]
		public const Int32 Declaration = 15003;

		/// <summary>An ID for the element node.</summary>
		[Description("Element")]
		public const Int32 Element = 15004;

		/// <summary>An ID for the element attribute node.</summary>
		[Description("Element attribute")]
		public const Int32 ElementAttribute = 15005;

		/// <summary>An ID for the element content node.</summary>
		[Description("Element content")]
		public const Int32 ElementContent = 15006;

		/// <summary>An ID for the end tag node.</summary>
		[Description("End tag")]
		public const Int32 EndTag = 15007;

		/// <summary>An ID for the processing instruction node.</summary>
		[Description("Processing instruction")]
		public const Int32 ProcessingInstruction = 15008;

		/// <summary>An ID for the start tag, which no node of this AST has.</summary>
		[Description("Start tag")]
		public const Int32 StartTag = 15009;

		/// <summary>
		/// Gets the minimum possible value for an AST node ID provided by this provider.
		/// </summary>
		/// <value>
		/// An <see cref="Int32"/> that stores the minimum possible value for an AST node ID provided by this provider.
		/// </value>
		public override Int32 MinId { get { return XmlAstNodeId.CompilationUnit; }}

		/// <summary>
		/// Gets the maximum possible value for an AST node ID provided by this provider.
		/// </summary>
		/// <value>
		/// An <see cref="Int32"/> that stores the maximum possible value for an AST node ID provided by this provider.
		/// </value>
		public override Int32 MaxId { get { return XmlAstNodeId.ProcessingInstruction; }}

		/// <summary>
		/// Determines whether the AST node specified by <paramref name="id"/> exists within the range specified by this <see cref="AstNodeIdProviderBase"/> instance.
		/// </summary>
		/// <param name="id">The ID to check.</param>
		/// <returns>
		/// <c>true</c> if the AST node specified by <paramref name="id"/> exists within the range specified by this <see cref="AstNodeIdProviderBase"/> instance; otherwise, <c>false</c>.
		/// </returns>
		public override Boolean ContainsId(Int32 id) {
			return ((id >= this.MinId) && (id <= this.MaxId));
		}

		/// <summary>
		/// Gets the description, if available, for the AST node ID. 
		/// </summary>
		/// <param name="id">The AST node ID.</param>
		/// <returns>The description, if available, for the AST node ID; otherwise, <c>null</c>.</returns>
		public override String GetDescription(Int32 id) {
			System.Reflection.FieldInfo[] fields = typeof(XmlAstNodeId).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
			for (Int32 index = 0; index < fields.Length; index++) {
				System.Reflection.FieldInfo field = fields[index];
				if (id.Equals(field.GetValue(null))) {
					Object descriptionAttribute = Enumerable.FirstOrDefault(field.GetCustomAttributes(typeof(DescriptionAttribute), false));
					if (descriptionAttribute != null) {
						return ((DescriptionAttribute)descriptionAttribute).Description;
					}
					else {
						return field.Name;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the key for the AST node ID. 
		/// </summary>
		/// <param name="id">The AST node ID.</param>
		/// <returns>The key for the AST node ID.</returns>
		public override String GetKey(Int32 id) {
			System.Reflection.FieldInfo[] fields = typeof(XmlAstNodeId).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
			for (Int32 index = 0; index < fields.Length; index++) {
				System.Reflection.FieldInfo field = fields[index];
				if (id.Equals(field.GetValue(null))) {
					return field.Name;
				}
			}
			return null;
		}

	}
}
