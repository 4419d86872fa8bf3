// Stand-in for the host's API: the implementation languages of POUs (structured text here).
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.ImplementationObject;

namespace _3S.CoDeSys.StandIn
{
    /// <summary>The structured text language: its factory makes an empty body.</summary>
    [TypeGuid("{5E0E7F1A-2C4B-4E8A-9B61-7A0C3D2F4E11}")]
    public class StructuredTextFactory : IImplementationObjectFactory
    {
        public string Name
        {
            get { return "Structured Text (ST)"; }
        }

        public IImplementationObject Create()
        {
            return new StructuredText();
        }

        public class StructuredText : IImplementationObject
        {
        }
    }
}
