using System.Windows.Media;
using GardeNor.Frame.Plugin.Domain.Configuration;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    /// <summary>
    /// ASCII protocol manager of a serial line: it manages the port but carries no bus.
    /// </summary>
    public class Ascii_ManagerDeviceModel : DeviceModel, IPortManager
    {
        public Ascii_ManagerDeviceModel(IDevice device)
            : base(device)
        {
        }

        public Color PortColor
        {
            get { return NetworkColorCoding.SerialLineColor; }
        }

        public Brush PortColorBrush
        {
            get { return NetworkColorCoding.SerialLineColorBrush; }
        }
    }
}
