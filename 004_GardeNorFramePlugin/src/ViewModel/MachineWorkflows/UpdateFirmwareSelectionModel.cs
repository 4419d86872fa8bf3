/*
 * Prepares the device list for the firmware update dialog. At construction it takes all meta
 * devices from the devices service, keeps those the firmware loader can update, drops three
 * controller types and sorts the rest by original device name. FirmwareLoaders and UpdateFirmware
 * pass straight through to the same loader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.CoDeSys.DeviceObject;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.MachineWorkflows;

namespace GardeNor.Frame.Plugin.ViewModel.MachineWorkflows
{
    /// <summary>
    /// Machine model for update firmware selection dialog
    /// </summary>
    public class UpdateFirmwareSelectionModel
    {
        private readonly IFirmwareLoader firmwareLoader;
        private readonly List<IMetaDevice> filteredDevices;
        public UpdateFirmwareSelectionModel(IDevicesService devicesService, IFirmwareLoader firmwareLoader)
        {
            filteredDevices = new List<IMetaDevice>();

            this.firmwareLoader = firmwareLoader;

            // Filters:
            // only devices that can update their firmware
            // does not list the Controller H or the Controller HM (4101 and 4096)
            IList<IMetaDevice> allDevices = devicesService.GetMetaDevices();
            // OrderBy uses the default string comparer and is stable, so devices with equal names
            // keep the service's order; ToList materialises the result once, so Devices returns
            // the same list on every read.
            filteredDevices = allDevices
                .Where(device => firmwareLoader.CanUpdateFirmware(device) 
                    && !device.Type.Equals((int) DeviceTypeCodes.ControllerHType) 
                    && !device.Type.Equals((int) DeviceTypeCodes.ControllerHMType)
                    && !device.Type.Equals((int) DeviceTypeCodes.ControllerML200Type))
                .OrderBy(device => device.OriginalDeviceName)
                .ToList();
        }

        public IList<IMetaDevice> Devices
        {
            get { return filteredDevices; }
        }

        public IList<IFirmwareLoaderIdentification> FirmwareLoaders
        {
            get
            {
                return firmwareLoader.FirmwareLoaders;
            }
        }

        public void UpdateFirmware(IFirmwareLoaderIdentification device)
        {
            firmwareLoader.UpdateFirmware(device);
        }
    }
}
