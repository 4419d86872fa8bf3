// Stand-in for the host's API: an object offering extra functions called by name with XML input and output.
using System.Xml;

namespace _3S.CoDeSys.Core
{
    public interface IGenericInterfaceExtensionProvider
    {
        bool IsFunctionAvailable(string functionName);
        XmlDocument CallFunction(string functionName, XmlDocument input);
    }
}
