/*
 * Device model for a serial bus device that exposes no address or baudrate. The constructor
 * creates one virtual connector named from localised text and wraps it in a SerialConnectionPort.
 * It registers that port in the inherited VirtualConnectionPorts, and the VirtualConnectionPort
 * property returns the same port.
 */
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
using GardeNor.Frame.Plugin.Localisation;
using System.Collections.Generic;
using _3S.CoDeSys.DeviceObject;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    public class GenericSerialBusDeviceModel : DeviceModel, IBusDeviceModel
    {
        public GenericSerialBusDeviceModel(IDevice device)
            : base(device)
        {
            // The connector gets this model as its owner. Its display name is taken from the
            // localisation key at construction time.
            VirtualConnector virtualConnector = new VirtualConnector(this, 1) { Name = new Loc("Configuration:VirtualConnector_SerialPort").Text };
            virtualConnectionPort = new SerialConnectionPort(virtualConnector);
            // The tooltip copies the port name once; later name changes do not update it.
            virtualConnectionPort.TooltipText = virtualConnectionPort.Name;

            VirtualConnectionPorts.Add(virtualConnectionPort);
        }


        /// <summary>
        /// Get the virtual connector port holding the information of a bus master as virtual port.
        /// </summary>
        public IConnectionPort VirtualConnectionPort
        {
            get { return virtualConnectionPort; }
        }

        //All address parameters
        public ICollection<IParameterElement> AddressParameters
        {
            get
            {
                var addressParameters = new List<IParameterElement>();
                
                // A new empty list on each read, so callers never receive null.
                return addressParameters;
            }
        }

        public IParameterValueObject AddressParameter
        {
            get { return null; }
        }

        public IParameterValueObject BaudrateParameter
        {
            get { return null; }
        }

        private readonly IConnectionPort virtualConnectionPort;
    }
}
