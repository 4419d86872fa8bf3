/*
 * Two flags telling whether an HMI comes with or without a controller.
 */
namespace GardeNor.Frame.Plugin.Domain.Configuration
{
    public interface IHMIDeviceInformation
    {
        bool HMIWithController { get; }
        bool HMIWithoutController { get; }
    }
}
