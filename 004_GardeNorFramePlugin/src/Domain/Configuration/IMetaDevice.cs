/*
 * Device description used by the catalogue, adding to IDeviceInformation the platform's device
 * info and identification, a numeric Type and a string DeviceId.
 */
using System;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.Domain.Configuration
{
    public interface IMetaDevice : IDeviceInformation
    {
        IDeviceInfo DeviceInfo { get; }

        int Type { get; }

        string DeviceId { get; }

        IDeviceIdentification DeviceIdentification { get; }


    }
}
