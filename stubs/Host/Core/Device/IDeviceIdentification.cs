// Stand-in for the host's API: identification of a device (and of a module of a device) by its description.
namespace _3S.CoDeSys.Core.Device
{
    public interface IDeviceIdentification
    {
        int Type { get; }

        string Id { get; }

        string Version { get; }
    }

    public interface IModuleIdentification : IDeviceIdentification
    {
        string ModuleId { get; }
    }
}
