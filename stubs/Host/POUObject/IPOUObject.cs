// Stand-in for the host's API: a program organisation unit, with its declaration (Interface) and
// its implementation in one of the IEC languages.
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.ImplementationObject;

namespace _3S.CoDeSys.POUObject
{
    public interface IPOUObject : IObject
    {
        object Interface { get; }
        IImplementationObject Implementation { get; set; }
    }
}
