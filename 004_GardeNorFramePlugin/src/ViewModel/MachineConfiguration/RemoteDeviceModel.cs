/*
 * Device model addressed by a node ID on a CAN-style connector. The constructor wraps the first
 * implicit connector in a CanBusConnectionPort and registers it as the virtual port. The address
 * is the node-ID parameter found on a CANopen or CANmotion interface. AddressAtBus formats it for
 * display.
 */
using System.Collections.Generic;
using System.Linq;
using GardeNor.Frame.Plugin.CoDeSys;
using System.Collections;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
using _3S.CoDeSys.DeviceObject;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    public class RemoteDeviceModel : DeviceModel, IBusDeviceModel
    {
        #region Constructors

        public RemoteDeviceModel(IDevice device)
            : base(device)
        {
            // First throws InvalidOperationException when the device has no implicit connectors,
            // so construction fails for such a device.
            var explicitConnector = ImplicitConnectors.First();

            virtualConnectionPort = new CanBusConnectionPort(explicitConnector);
            virtualConnectionPort.TooltipText = virtualConnectionPort.Name;

            VirtualConnectionPorts.Add(virtualConnectionPort);
        }

        #endregion


        #region IBusDeviceModel Members

        public IConnectionPort VirtualConnectionPort
        {
            get { return virtualConnectionPort; }
        }

        //All address parameters
        public ICollection<IParameterElement> AddressParameters
        {
            get
            {
                // The list always has exactly one entry, even if the lookup returns null. So
                // AddressParameter can be null, and AddressAtBus checks for that.
                return new List<IParameterElement>()
                {
                    GetSpecificParameter(ParameterIDs.Node_ID,ConnectorInterfaces.CANopen,ConnectorInterfaces.CANmotion)
                };
            }
        }

        public IParameterValueObject AddressParameter
        {
            get { return AddressParameters.First(); }
        }

        public IParameterValueObject BaudrateParameter
        {   
            get { return null; }
        }

        public string AddressAtBus
        {
            get 
            { 
                var result = AddressParameter;

                if (result != null)
                {
                    // For example, a node ID value of 5 is shown as ID:5.
                    return string.Format("ID:{0}", result.Value); 
                }
                return null;
            }
        }

        #endregion

        #region Methods

        #endregion


        #region Fields

        private readonly IConnectionPort virtualConnectionPort;

        #endregion
    }
}
