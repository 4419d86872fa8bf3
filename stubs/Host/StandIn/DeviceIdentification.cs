// Stand-in for the host's API: identification of a device or module.
using _3S.CoDeSys.Core.Device;

namespace _3S.CoDeSys.StandIn
{
    public class DeviceIdentification : IDeviceIdentification
    {
        public DeviceIdentification(int type, string id, string version)
        {
            Type = type;
            Id = id;
            Version = version;
        }

        public int Type { get; private set; }

        public string Id { get; private set; }

        public string Version { get; private set; }
    }

    public class ModuleIdentification : DeviceIdentification, IModuleIdentification
    {
        public ModuleIdentification(int type, string id, string version, string moduleId)
            : base(type, id, version)
        {
            ModuleId = moduleId;
        }

        public string ModuleId { get; private set; }
    }
}
