// Stand-in for the host's API: the information (author, version, ...) attached to an application.
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.ApplicationObject
{
    public interface IApplicationInfoObjectProperty : IObjectProperty
    {
        bool ContainsValue(string stKey);
        object GetValue(string stKey);
    }
}
