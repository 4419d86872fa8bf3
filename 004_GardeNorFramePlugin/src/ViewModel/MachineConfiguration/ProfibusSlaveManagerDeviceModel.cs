using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
using GardeNor.Frame.Plugin.Domain.Configuration;
using System.Windows.Media;
using System.Collections.Generic;
using GardeNor.Frame.Plugin.CoDeSys;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
	/// <summary>
	/// Represents a GardeNor Profibus Slave DPV0-capable extension bus manager device.
	/// </summary>
	public class ProfibusSlaveManagerDeviceModel : GenericBusMangerDeviceModel
	{
		/// <summary>
		/// Defaults to one bus object; the setter allows any value.
		/// </summary>
		private int maxBusObjects = 1;
		
		public ProfibusSlaveManagerDeviceModel(IDevice device, IConnectionPort connectionPort) : base(device)
		{
			// Connector 1 is the port to the device and connector 2 is the free port, each listed
			// as a virtual connection port.
			VirtualConnector virtualConnector1 = new VirtualConnector(this, 1);
			virtualConnector1.Name = PORT_TO_DEVICE_NAME;
			this.connectionPortToDevice = new ProfibusConnectionPort(virtualConnector1);
			this.connectionPortToDevice.TooltipText = PORT_TO_DEVICE_NAME;
			VirtualConnectionPorts.Add(this.connectionPortToDevice);
			
			VirtualConnector virtualConnector2 = new VirtualConnector(this, 2);
			virtualConnector2.Name = FREE_PORT_NAME;
			this.freePort = new ProfibusConnectionPort(virtualConnector2);
			this.freePort.TooltipText = FREE_PORT_NAME;
			VirtualConnectionPorts.Add(this.freePort);
		}
		
		/// <summary>
		/// Free port of the bus manager.
		/// </summary>
		public override IConnectionPort FreePort
		{
			get
			{
				return this.freePort;
			}
		}
		
		/// <summary>
		/// The maximum number of bus objects that can be connected to a bus manager.
		/// </summary>
		public override int MaxBusObjects
		{
			get
			{
				return this.maxBusObjects;
			}
			set
			{
				this.maxBusObjects = value;
			}
		}
		
		/// <summary>
		/// Gets the device type of this bus manager.
		/// </summary>
		public override DeviceTypes BusType
		{
			get
			{
				return DeviceTypes.Profibus_Slave_Device;
			}
		}
		
		#region port colors
		
		/// <summary>
		/// Gets the color of a connection port, which can be connected to other device parts.
		/// </summary>
		public override Color PortColor
		{
			get
			{
				return NetworkColorCoding.ProfibusColor;
			}
		}
		
		/// <summary>
		/// Color of a device part connection port
		/// </summary>
		public override Brush PortColorBrush
		{
			get
			{
				return NetworkColorCoding.ProfibusColorBrush;
			}
		}
		#endregion
		
		#region "Address Handling"
		/// <summary>
		/// Gets parameters for address configuration.
		/// </summary>
		public override ICollection<IParameterElement> AddressParameters
		{
			// Only implicit connectors named "Profibus DP" on the given interface contribute, and
			// of those only parameters with the Modbus_Configuration ID.
			get
			{
				List<IParameterElement> list = new List<IParameterElement>();
				foreach(IConnector port in this.ImplicitConnectors)
				{
					if(port.InterfaceName.Equals("Zallanex.Mxxx.PCI") && port.Name.Equals("Profibus DP"))
					{
						ICollection<IParameterElement> parameters = port.ParameterCollection;
						foreach(IParameterElement parameter in parameters)
						{
							if(parameter.ID == ParameterIDs.Modbus_Configuration)
							{
								list.Add(parameter);
							}
						}
					}
				}
				return list;
			}
		}
		
		/// <summary>
		/// Gets the main address parameter of the device
		/// </summary>
		public override IParameterValueObject AddressParameter
		{
			// This manager exposes no single address parameter; callers must use
			// AddressParameters.
			get
			{
				return null;
			}
		}
		#endregion

		/// <summary>
		/// Removes registration of a bus object from the bus using the object reference to remove.
		/// </summary>
		/// <param name="objectToRemove">The bus object to remove from the bus.</param>
		public override void RemoveObjectFromBus(IBusDeviceModel objectToRemove)
		{
			//do nothing because this bus device does not have this feature
		}
		
		/// <summary>
		/// Connects a device on the device port connected to the implicit connection port of a module 
		/// and connects the device object with the module object.
		/// </summary>
		/// <param name="objectToAdd">The bus object including connection port to connect with.</param>
		/// <returns>New created connection model with connection port and bus object.</returns>
		public override IConnectionModel AddObjectToBus(IBusDeviceModel objectToAdd)
		{
			// nothing to do
			return null;
		}


		/// <summary>
		/// Connects a device on the device port connected to the implicit connection port of a module 
		/// and connects the device object with the module object.
		/// </summary>
		/// <param name="deviceModelGuid">The internal GUID of the device model to add.</param>
		/// <param name="devicePortToConnectWithBus">The port to which the device model should be connected.</param>
		/// <returns>New created connection model with connection port and connected device models.</returns>	
		public override IConnectionModel ConnectDeviceModelToBus (System.Guid deviceModelGuid, IConnectionPort devicePortToConnectWithBus)
		{
			//nothing to do
			return null;
		}
	}
}
