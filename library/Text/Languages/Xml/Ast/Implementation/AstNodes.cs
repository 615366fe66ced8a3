namespace QuaneniaSoftware.Text.Languages.Xml.Ast.Implementation {
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using QuaneniaSoftware.Text;

    [GeneratedCode("LanguageDesigner", "14.1.602.0")]
    public class CDataSection : QuaneniaSoftware.Text.Parsing.Implementation.AstNodeBase {
        public override int Id {
            get {
                return XmlAstNodeId.CDataSection;
            }
        }

        
    }

    [GeneratedCode("LanguageDesigner", "14.1.602.0")]
    public class Comment : QuaneniaSoftware.Text.Parsing.Implementation.AstNodeBase {
        public override int Id {
            get {
                return XmlAstNodeId.Comment;
            }
        }

        
    }

    [GeneratedCode("LanguageDesigner", "14.1.602.0")]
    public class CompilationUnit : QuaneniaSoftware.Text.Parsing.Implementation.AstNodeBase {

        private System.Collections.Generic.IList<QuaneniaSoftware.Text.Parsing.IAstNode> _nodes;
        public override int Id {
            get {
                return XmlAstNodeId.CompilationUnit;
            }
        }

        public System.Collections.Generic.IList<QuaneniaSoftware.Text.Parsing.IAstNode> Nodes {
            get {
                if ((this._nodes == null)) {
                    this._nodes = new System.Collections.Generic.List<QuaneniaSoftware.Text.Parsing.IAstNode>();
                }
                return this._nodes;
            }
        }

        public bool HasNodes {
            get {
                if (((this._nodes != null) 
                            && (this._nodes.Count > 0))) {
                    return true;
                }
                return false;
            }
        }

        protected override System.Collections.Generic.IEnumerator<QuaneniaSoftware.Text.Parsing.IAstNode> GetChildrenEnumerator() {
            System.Collections.Generic.IEnumerator<QuaneniaSoftware.Text.Parsing.IAstNode> baseChildren = base.GetChildrenEnumerator();
            while (baseChildren.MoveNext()) {
                yield return baseChildren.Current;
            }
            if ((this._nodes != null)) {
                foreach (QuaneniaSoftware.Text.Parsing.IAstNode child in this._nodes) {
                    if ((child != null)) {
                        yield return child;
                    }
                }
            }
        }
    }

    [GeneratedCode("LanguageDesigner", "14.2.611.0")]
    public class Declaration : QuaneniaSoftware.Text.Parsing.Implementation.AstNodeBase {

        private System.Collections.Generic.IList<QuaneniaSoftware.Text.Parsing.IAstNode> _nodes;
        public override int Id {
            get {
                return XmlAstNodeId.Declaration;
            }
        }

        public System.Collections.Generic.IList<QuaneniaSoftware.Text.Parsing.IAstNode> Nodes {
            get {
                if ((this._nodes == null)) {
                    this._nodes = new System.Collections.Generic.List<QuaneniaSoftware.Text.Parsing.IAstNode>();
                }
                return this._nodes;
            }
        }

        public bool HasNodes {
            get {
                if (((this._nodes != null) 
                            && (this._nodes.Count > 0))) {
                    return true;
                }
                return false;
            }
        }

        protected override System.Collections.Generic.IEnumerator<QuaneniaSoftware.Text.Parsing.IAstNode> GetChildrenEnumerator() {
            System.Collections.Generic.IEnumerator<QuaneniaSoftware.Text.Parsing.IAstNode> baseChildren = base.GetChildrenEnumerator();
            while (baseChildren.MoveNext()) {
                yield return baseChildren.Current;
            }
            if ((this._nodes != null)) {
                foreach (QuaneniaSoftware.Text.Parsing.IAstNode child in this._nodes) {
                    if ((child != null)) {
                        yield return child;
                    }
                }
            }
        }
    }

    [GeneratedCode("LanguageDesigner", "14.1.602.0")]
    public class Element : QuaneniaSoftware.Text.Parsing.Implementation.AstNodeBase {

        private System.Collections.Generic.IList<ElementAttribute> _attributes;

        private ElementContent _content;

        private EndTag _endTag;

        private string _name;
        public override int Id {
            get {
                return XmlAstNodeId.Element;
            }
        }

        public System.Collections.Generic.IList<ElementAttribute> Attributes {
            get {
                if ((this._attributes == null)) {
                    this._attributes = new System.Collections.Generic.List<ElementAttribute>();
                }
                return this._attributes;
            }
        }

        public bool HasAttributes {
            get {
                if (((this._attributes != null) 
                            && (this._attributes.Count > 0))) {
                    return true;
                }
                return false;
            }
        }

        public ElementContent Content {
            get {
                return this._content;
            }
            set {
                this._content = value;
            }
        }

        public EndTag EndTag {
            get {
                return this._endTag;
            }
            set {
                this._endTag = value;
            }
        }

        public string Name {
            get {
                return this._name;
            }
            set {
                this._name = value;
            }
        }

        protected override System.Collections.Generic.IEnumerator<QuaneniaSoftware.Text.Parsing.IAstNode> GetChildrenEnumerator() {
            System.Collections.Generic.IEnumerator<QuaneniaSoftware.Text.Parsing.IAstNode> baseChildren = base.GetChildrenEnumerator();
            while (baseChildren.MoveNext()) {
                yield return baseChildren.Current;
            }
            if ((this._attributes != null)) {
                foreach (QuaneniaSoftware.Text.Parsing.IAstNode child in this._attributes) {
                    if ((child != null)) {
                        yield return child;
                    }
                }
            }
            if ((this._content != null)) {
                yield return this._content;
            }
            if ((this._endTag != null)) {
                yield return this._endTag;
            }
        }
    }

    [GeneratedCode("LanguageDesigner", "14.1.602.0")]
    public class ElementAttribute : QuaneniaSoftware.Text.Parsing.Implementation.AstNodeBase {

        private string _name;

        private string _textValue;
        public override int Id {
            get {
                return XmlAstNodeId.ElementAttribute;
            }
        }

        public string Name {
            get {
                return this._name;
            }
            set {
                this._name = value;
            }
        }

        public string TextValue {
            get {
                return this._textValue;
            }
            set {
                this._textValue = value;
            }
        }

        
    }
}
