/*
 * Firmware update service. CanUpdateFirmware checks a device, by meta device or by device guid,
 * and UpdateFirmware accepts the same inputs. Loaders can be listed for all devices or for one,
 * and a chosen loader runs through its identification.
 */
using System;
using System.Collections.Generic;
using GardeNor.Frame.Plugin.Domain.Configuration;

namespace GardeNor.Frame.Plugin.Domain.MachineWorkflows
{
    public interface IFirmwareLoader
    {
        bool CanUpdateFirmware(IMetaDevice metaDevice);

        void UpdateFirmware(IMetaDevice metaDevice);

        bool CanUpdateFirmware(Guid deviceGuid);

        void UpdateFirmware(Guid deviceGuid);

        void UpdateFirmware(IFirmwareLoaderIdentification firmwareLoaderIdentification);

        List<IFirmwareLoaderIdentification> FirmwareLoaders { get; }

        IFirmwareLoaderIdentification[] GetFirmwareLoaders(Guid deviceGuid);
    }
}
