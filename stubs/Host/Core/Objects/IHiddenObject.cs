// Stand-in for the host's API: marks an object that the host's navigators do not show.
namespace _3S.CoDeSys.Core.Objects
{
    public interface IHiddenObject
    {
    }
}
