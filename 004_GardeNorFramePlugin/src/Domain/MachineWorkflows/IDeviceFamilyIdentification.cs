/*
 * Describes a device family by type, start and end id, and version.
 */
namespace GardeNor.Frame.Plugin.Domain.MachineWorkflows
{
    public interface IDeviceFamilyIdentification
    {
        int Type { get; set; }

        string StartId { get; set; }

        string EndId { get; set; }

        string Version { get; set; }
    }
}
