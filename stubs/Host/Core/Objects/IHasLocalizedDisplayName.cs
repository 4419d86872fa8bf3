// Stand-in for the host's API: an object that shows a translated name.
namespace _3S.CoDeSys.Core.Objects
{
    public interface IHasLocalizedDisplayName
    {
        string LocalizedDisplayName { get; }
    }
}
