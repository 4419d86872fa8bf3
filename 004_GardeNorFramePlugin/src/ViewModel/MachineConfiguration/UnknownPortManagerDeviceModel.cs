/*
 * Device model for a port manager of unknown kind; its ports use the fixed unknown-manager colour
 * and brush.
 */
using GardeNor.Frame.Plugin.Domain.Configuration;
using System.Windows.Media;
using _3S.CoDeSys.DeviceObject;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    public class UnknownPortManagerDeviceModel : DeviceModel, IPortManager
    {
        #region Constructors

        public UnknownPortManagerDeviceModel(IDevice device)
            : base(device)
        {
        }


        #endregion


        #region IPortManager Members

        public Color PortColor
        {
            get { return NetworkColorCoding.UnknownPortManagerColor; }
        }

        public Brush PortColorBrush
        {
            get { return NetworkColorCoding.UnknownPortManagerColorBrush; }
        }

        #endregion

        #region Methods

        #endregion
    }
}
