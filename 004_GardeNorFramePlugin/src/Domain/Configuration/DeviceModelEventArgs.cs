/*
 * Two event argument types that each carry a settable IDeviceModel; they are otherwise identical,
 * so subscribers can tell the two events apart only by type.
 */
using System;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.Domain.Configuration
{
    public class DeviceModelEventArgs : EventArgs
    {
        IDeviceModel device;

        public IDeviceModel Device
        {
            set { device = value; }
            get { return device; }
        }
    }

    public class CopyOfDeviceModelEventArgs : EventArgs
    {
        IDeviceModel device;

        public IDeviceModel Device
        {
            set { device = value; }
            get { return device; }
        }
    }
    
}
