// Stand-in for the host's API: a POU of an application (read from and written to the project file).
using System.Xml.Linq;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.StandIn
{
    /// <summary>A POU; its body is the plainest form of a parse tree (see ParseTreeReader).</summary>
    [Core.Components.TypeGuid("{6F9DAC99-8DE1-4efc-8465-68AC443B7D08}")]
    public class Pou : ProjectObject, POUObject.IPOUObject
    {
        private IStatement _parseTree;

        /// <summary>A new empty POU (as the host's POU factory creates it).</summary>
        public Pou() : this(new XElement("POU"))
        {
        }

        public Pou(XElement body)
        {
            Body = body;
        }

        /// <summary>The declaration, kept as the body's &lt;Declaration&gt; text.</summary>
        public object Interface
        {
            get { return new Declaration(Body); }
        }

        public ImplementationObject.IImplementationObject Implementation { get; set; }

        private class Declaration : VarDeclObject.ITextVarDeclObject, VarDeclObject.ITextDocument
        {
            private readonly XElement _body;

            public Declaration(XElement body)
            {
                _body = body;
            }

            public VarDeclObject.ITextDocument TextDocument
            {
                get { return this; }
            }

            public string Text
            {
                get { return (string)_body.Element("Declaration") ?? ""; }
                set { _body.SetElementValue("Declaration", value); }
            }
        }

        /// <summary>The statements of the body as the project file gives them.</summary>
        public XElement Body { get; private set; }

        /// <summary>The parse tree of the body, read once so that messages stay on its nodes.</summary>
        public IStatement ParseTree
        {
            get { return _parseTree ?? (_parseTree = ParseTreeReader.Read(Body, MetaObject.Name)); }
        }
    }
}
