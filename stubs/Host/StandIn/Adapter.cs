// Stand-in for the host's API: a slot of a connector; a variable one says how many devices it
// takes at most.
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.StandIn
{
    public class Adapter : IVarAdapter
    {
        public Adapter(int modulesCount, int? maxDevices)
        {
            ModulesCount = modulesCount;
            MaxDevices = maxDevices;
        }

        public int ModulesCount { get; private set; }

        public int? MaxDevices { get; private set; }
    }
}
