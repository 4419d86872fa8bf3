// Stand-in for the host's API: the later version of the component manager, which the singleton is.
namespace _3S.CoDeSys.Core.Components
{
    public class ComponentManager2 : ComponentManager
    {
    }
}
