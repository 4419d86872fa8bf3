/*
 * Describes one firmware loader by name, description, executable path, link and device image.
 */
using System.Windows.Controls;

namespace GardeNor.Frame.Plugin.Domain.MachineWorkflows
{
    public interface IFirmwareLoaderIdentification
    {
        string Name { get; set; }

        string Description { get; set; }

        string ExePath { get; set; }

        string Link { get; set; }

        Image DeviceImage { get; }
    }
}
