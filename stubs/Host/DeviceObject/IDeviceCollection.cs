// Stand-in for the host's API: the device descriptions of the repository, with their vendors,
// families and the catalogue's filters.
namespace _3S.CoDeSys.DeviceObject
{
    public interface IDeviceCollection : System.Collections.IEnumerable
    {
        string[] Vendors { get; }
    }

    public interface IDeviceFamily
    {
        string Name { get; }
        /// <summary>Key of the family this one belongs to; null for a top family.</summary>
        string ParentFamily { get; }
    }

    public interface IVendorInfo
    {
        string Name { get; }
    }

    public interface IVendorDescription
    {
        IVendorInfo VendorInfo { get; }
    }

    public interface IDeviceCatalogueFilter
    {
        bool Match(IDeviceDescription description);
    }

    /// <summary>The catalogue control of the host's "add device" dialog.</summary>
    public interface IDeviceCatalogue
    {
    }
}
