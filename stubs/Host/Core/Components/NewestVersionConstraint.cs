// Stand-in for the host's API: asks the instance factory for the newest loaded version of a
// component (the stand-in loads one version of each).
namespace _3S.CoDeSys.Core.Components
{
    public class NewestVersionConstraint
    {
    }
}
