/*
 * Device model that also exposes a WPF Color and a Brush for its ports.
 */
using System.Windows.Media;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
	public interface IPortManager : IDeviceModel
	{
		Color PortColor { get; }
		Brush PortColorBrush { get; }
	}
}
