/*
 * Describes a single connection for display by working out, once at construction, the two devices
 * it joins and the port to show at each end. When an end device is a network bus, the port shown
 * is the bus port reported by the machine configuration instead of the connection's own port.
 * Nothing is recomputed afterwards, so later changes to the connection or configuration are not
 * reflected.
 */
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    internal class ConnectionInformationModel
    {
        #region Members
        private readonly IProjectModel projectModel;
        private readonly IMachineConfigurationModel machineConfigurationModel;
        private readonly IConnectionModel connectionModel;
        private IDeviceModel connectionStartDevice;
        private IDeviceModel connectionEndDevice;
        private IConnectionPort startPortToDisplay;
        private IConnectionPort endPortToDisplay;
        #endregion Members

        /// <summary>
        /// machineConfigurationModel must be non-null, because its project model is read here. Init
        /// must run last, because it uses the configuration and connection fields assigned just
        /// before it.
        /// </summary>
        public ConnectionInformationModel(IMachineConfigurationModel machineConfigurationModel, IConnectionModel connectionModel)
        {
            this.machineConfigurationModel = machineConfigurationModel;
            projectModel = machineConfigurationModel.GetProjectModel;
            this.connectionModel = connectionModel;
            Init();
        }

        private void Init()
        {
            // The configuration resolves both ends through out parameters. A null end device fails
            // the INetworkBus test, so the connection's own port is used for that end.
            machineConfigurationModel.GetStartAndEndDeviceOfConnectionModel(connectionModel, out connectionStartDevice, out connectionEndDevice);
            // For example, a connection from a network bus to a controller shows the bus's
            // configuration port at the start and the connection's EndConnectionPort at the end.
            if (connectionStartDevice is INetworkBus)
            {
                startPortToDisplay = machineConfigurationModel.GetNetworkBusConnectionPort(connectionStartDevice as INetworkBus);
            }
            else
            {
                startPortToDisplay = connectionModel.StartConnectionPort;
            }
            if (connectionEndDevice is INetworkBus)
            {
                endPortToDisplay = machineConfigurationModel.GetNetworkBusConnectionPort(connectionEndDevice as INetworkBus);
            }
            else
            {
                endPortToDisplay = connectionModel.EndConnectionPort;
            }
        }

        public IDeviceModel StartConnectionDeviceModel
        {
            get
            {
                return connectionStartDevice;
            }
        }

        public IDeviceModel EndConnectionDeviceModel
        {
            get
            {
                return connectionEndDevice;
            }
        }

        public IConnectionPort StartConnectionPort
        {
            get
            {
                return startPortToDisplay;
            }
        }

        public IConnectionModel ConnectionModel
        {
            get
            {
                return connectionModel;
            }
        }

        public IConnectionPort EndConnectionPort
        {
            get
            {
                return endPortToDisplay;
            }
        }
    }
}
