/*
 * Specializes the device node for a device plugged into a slot of a parent device. After the base
 * constructor builds the usual child lists, it searches the parent's connection ports for the port
 * assigned to this device and, when one is found, builds physical port settings and a protocols
 * model from it. When both exist they become the node's only children; otherwise the expansion
 * module list is shown. The main command opens the slot dialog and tells it whether no port was
 * found.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GardeNor.Frame.Plugin.Controls.Common;
using GardeNor.Frame.Plugin.Controls.Common.SelectableViewModel;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using System.Windows.Input;

namespace GardeNor.Frame.Plugin.Controls.Configuration.EditDeviceParameterModels
{
    internal class SlotDeviceModel : ConfigurationDeviceModel
    {
        /// <summary>
        /// This field is not readonly so that the Protocols setter can replace it.
        /// </summary>
        private ProtocolsModel protocols;
        private readonly PhysicalSettingsModel physicalSettingsModel;

        public SlotDeviceModel(IDeviceModel deviceModel, IPLCParameterControl plcParameterControl, IDeviceModel parentDeviceModel) : this(deviceModel, plcParameterControl, parentDeviceModel, null)
        {
        }

        /// <summary>
        /// The base constructor runs first, so plcParameterControl and model are set before the
        /// port lookups use them. The base is called without a parent, and Parent is assigned here.
        /// </summary>
        public SlotDeviceModel(IDeviceModel deviceModel, IPLCParameterControl plcParameterControl, IDeviceModel parentDeviceModel, ISelectable parent) : base(deviceModel, plcParameterControl)
        {
            Parent = parent;
            // Both lookups run the same port search, so either both find a port or both return
            // null.
            physicalSettingsModel = CreatePhysicalSettingsModel(deviceModel, parentDeviceModel);
            Protocols = CreateProtocolsModel(deviceModel, parentDeviceModel);
        }

        public ProtocolsModel Protocols
        {
            get { return protocols; }
            // A non-null model is linked back to this slot as its parent; null is stored as it is.
            set
            {
                protocols = value;
                if (protocols != null)
                {
                    protocols.Parent = this;
                }
            }
        }

        public PhysicalSettingsModel PhysicalSettings
        {
            get { return physicalSettingsModel; }
        }

        public override ICollection<ISelectable> AllMyChildren()
        {
            // For example, a slot whose port was found shows exactly two children, physical
            // settings and then protocols, while a slot with no port falls back to its expansion
            // modules.
            if (physicalSettingsModel != null && protocols != null)
            {
                return new Collection<ISelectable> { physicalSettingsModel, protocols };
            } 
            else if(ExpansionModuleDevicesView != null)
            {
                return ExpansionModuleDevices;
            }
            return new Collection<ISelectable>();
        }

        protected override ICommand GetSpecializedCommand()
        {
            // The flag is true when none of the parent's connection ports was matched to this
            // device.
            return new Command(() => plcParameterControl.ShowInterfaceBusSlotDeviceDialog(model, physicalSettingsModel == null));
        }

        public override string Id
        {
            get { return model.ObjectGuid.ToString(); }
        }

        /// <summary>
        /// Takes the first port whose owning-device Guid equals this device's Guid and uses the
        /// connector Guid plus ".Physical" as the Id, so different connectors get distinct Ids.
        /// parentDeviceModel and its port list must not be null.
        /// </summary>
        private PhysicalSettingsModel CreatePhysicalSettingsModel(IDeviceModel deviceModel, IDeviceModel parentDeviceModel)
        {
            var connectorPortList = parentDeviceModel.ConnectionPorts;
            foreach (var connectorPort in connectorPortList)
            {
                if (connectorPort.DeviceGuidItBelongsTo == deviceModel.ObjectGuid)
                {
                    return new PhysicalSettingsModel((connectorPort.ConnectorGuid + ".Physical"), plcParameterControl, connectorPort){Parent = this}; 
                }
            }
            return null;
        }

        /// <summary>
        /// Runs the same search as for physical settings; the ".Protocols" suffix keeps this Id
        /// distinct from the physical settings of the same connector.
        /// </summary>
        private ProtocolsModel CreateProtocolsModel(IDeviceModel deviceModel, IDeviceModel parentDeviceModel)
        {
            var connectorPortList = parentDeviceModel.ConnectionPorts;
            foreach (var connectorPort in connectorPortList)
            {
                if (connectorPort.DeviceGuidItBelongsTo == deviceModel.ObjectGuid)
                {
                    return new ProtocolsModel(connectorPort, (connectorPort.ConnectorGuid + ".Protocols"), plcParameterControl);
                }
            }
            return null;
        }
    }
}
