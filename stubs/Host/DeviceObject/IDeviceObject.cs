// Stand-in for the host's API: a device in a project, with its connectors and parameters.
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.DeviceObject
{
    public interface IDeviceObject : IObject
    {
        IDeviceIdentification DeviceIdentification { get; }

        IDeviceInfo DeviceInfo { get; }

        IConnectorCollection Connectors { get; }

        IParameterSet DeviceParameterSet { get; }

        ICustomItemList CustomItems { get; }

        bool Disable { get; set; }

        /// <summary>Vendor-specific attributes of the device; a missing one reads as null.</summary>
        System.Collections.Specialized.StringDictionary Attributes { get; }

        bool CheckName(string stName);

        /// <summary>Interfaces of the devices that can be inserted at this child index.</summary>
        string[] GetPossibleInterfacesForInsert(int nInsertPosition);
    }

    public interface IDeviceObject2 : IDeviceObject
    {
        IDriverInfo DriverInfo { get; }
    }

    public interface IDeviceObject3 : IDeviceObject2
    {
    }

    public interface IDeviceObject4 : IDeviceObject3
    {
        bool SimulationMode { get; set; }
    }

    public interface IDeviceObject5 : IDeviceObject4
    {
        IDeviceIdentification DeviceIdentificationNoSimulation { get; }
    }
}
