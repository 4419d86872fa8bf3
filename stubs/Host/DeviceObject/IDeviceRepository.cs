// Stand-in for the host's API: the installed device descriptions.
using _3S.CoDeSys.Core.Device;

namespace _3S.CoDeSys.DeviceObject
{
    public interface IDeviceRepository
    {
        /// <summary>The description of this identification (the newest version when Version is null), or null.</summary>
        IDeviceDescription GetDevice(IDeviceIdentification identification);

        IDeviceCollection GetAllDevices();

        /// <summary>The family of this key, or null.</summary>
        IDeviceFamily GetDeviceFamily(string stFamilyKey);

        /// <summary>The vendor of this id, or null.</summary>
        IVendorDescription GetVendorDescription(int nVendorId);

        /// <summary>A global section (e.g. "Types") of the device's description, or null.</summary>
        System.Xml.XmlNode GetXmlGlobalNode(IDeviceIdentification identification, string stName);
    }

    public interface IDeviceDescription
    {
        IDeviceIdentification DeviceIdentification { get; }

        IDeviceInfo DeviceInfo { get; }

        IConnectorCollection Connectors { get; }

        /// <summary>Vendor-specific attributes of the description; a missing one reads as null.</summary>
        System.Collections.Specialized.StringDictionary Attributes { get; }

        bool AllowTopLevel { get; }

        bool HideInCatalogue { get; }
    }
}
