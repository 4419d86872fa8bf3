// Stand-in for the host's API: a POU of an application (read from and written to the project file).
using System.Xml.Linq;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.StandIn
{
    /// <summary>A POU; its body is the plainest form of a parse tree (see ParseTreeReader).</summary>
    public class Pou : ProjectObject
    {
        private IStatement _parseTree;

        public Pou(XElement body)
        {
            Body = body;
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
