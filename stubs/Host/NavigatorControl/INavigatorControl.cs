// Stand-in for the host's API: a navigator view (the device tree, the POU tree).
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.NavigatorControl
{
    public interface INavigatorControl
    {
        ISVNode[] SelectedSVNodes { get; set; }
    }
}
