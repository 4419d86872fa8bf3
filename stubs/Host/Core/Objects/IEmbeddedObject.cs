// Stand-in for the host's API: an object embedded in another object.
namespace _3S.CoDeSys.Core.Objects
{
    public interface IEmbeddedObject
    {
    }
}
