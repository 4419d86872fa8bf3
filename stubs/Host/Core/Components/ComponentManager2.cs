// Stand-in for the host's API: the component manager's later version, which also keeps the user
// interface culture the host starts with (the OS culture unless another one was chosen).
using System.Globalization;

namespace _3S.CoDeSys.Core.Components
{
    public class ComponentManager2 : ComponentManager
    {
        public bool SameStartupCultureAsOS { get; set; } = true;

        public CultureInfo SpecificStartupCulture { get; set; } = CultureInfo.InstalledUICulture;
    }
}
