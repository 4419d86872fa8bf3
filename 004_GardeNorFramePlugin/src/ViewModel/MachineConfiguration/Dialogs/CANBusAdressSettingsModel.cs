using System.Collections.Generic;
using GardeNor.Frame.Plugin.CoDeSys;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration.Dialogs
{
    /// <summary>
    /// Model of the CANopen address dialog: the remote devices on one CANopen bus and their node
    /// ids.
    /// </summary>
    public class CANBusAdressSettingsModel
    {
        private readonly INetworkBus networkBus;
        private readonly ICollection<IBusDeviceModel> connectedBusObjects;

        public CANBusAdressSettingsModel(INetworkBus networkBus, ICollection<IBusDeviceModel> connectedBusObjects)
        {
            this.networkBus = networkBus;
            this.connectedBusObjects = connectedBusObjects;
        }

        public INetworkBus NetworkBus
        {
            get { return networkBus; }
        }

        public ICollection<IBusDeviceModel> ConnectedBusObjects
        {
            get { return connectedBusObjects; }
        }

        /// <summary>
        /// The node id of a remote device is its address parameter.
        /// </summary>
        public IParameterValueObject GetNodeIDParameter(IBusDeviceModel busDeviceModel)
        {
            return busDeviceModel == null ? null : busDeviceModel.AddressParameter;
        }

        public bool ConsistencyCheckOfBusDeviceDisabled(IBusDeviceModel busDeviceModel)
        {
            return networkBus.ConnectedObjectsNoConsistencyCheck.Contains(busDeviceModel.ObjectGuid);
        }
    }
}
