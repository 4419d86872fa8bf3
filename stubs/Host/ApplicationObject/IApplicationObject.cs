// Stand-in for the host's API: an application of a PLC logic.
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.ApplicationObject
{
    public interface IApplicationObject : IObject
    {
    }
}
