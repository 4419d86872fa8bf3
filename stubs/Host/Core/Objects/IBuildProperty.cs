// Stand-in for the host's API: the build property of an object (its "exclude from build" flag).
namespace _3S.CoDeSys.Core.Objects
{
    public interface IBuildProperty : IObjectProperty
    {
        bool ExcludeFromBuild { get; set; }
    }
}
