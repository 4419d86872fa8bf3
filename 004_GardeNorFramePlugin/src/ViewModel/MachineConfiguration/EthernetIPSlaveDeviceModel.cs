/*
 * Device model whose bus address comes from its Ethernet connectors. It reports no virtual
 * connection port and no baudrate, and draws its ports in the Ethernet colour. Address parameters
 * are gathered from implicit connectors and looked up through the inherited parameter search.
 */
using System;
using System.Collections.Generic;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Localisation;
using System.Windows.Media;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
using _3S.CoDeSys.DeviceObject;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    public class EthernetIPSlaveDeviceModel : DeviceModel, IDeviceModelWithOneExplicitVirtualConnectionPort,IPortManager , IBusDeviceModel 
    {
        #region Constructors

        public EthernetIPSlaveDeviceModel(IDevice device)
            : base(device)
        {
        }

        #endregion

        #region IDeviceModelWithOneExplicitVirtualConnectionPort Members

        public IConnectionPort VirtualConnectionPort
        {
            // Always null although the interface is implemented, so callers must check before
            // using the port.
            get { return null; }
        }

        #endregion

        #region IBusDeviceModel Members

        public ICollection<IParameterElement> AddressParameters
        {
            get
            {
                var addressParameters = new List<IParameterElement>();

                foreach (IExplicitAndImplicitConnector implicitConnector in ImplicitConnectors)
                {
                    // StartsWith also accepts longer names beginning with Common.Ethernet. Every
                    // parameter of each matching connector is added, not only address ones, so a
                    // device with two such connectors contributes both sets.
                    if (implicitConnector.InterfaceName.StartsWith(ConnectorInterfaces.COMMON_ETHERNET))
                    {
                        ICollection<IParameterElement> parameters = implicitConnector.ParameterCollection;

                        foreach (IParameterElement parameter in parameters)
                        {
                            addressParameters.Add(parameter);
                        }
                    }
                }

                // A new list is built on each read; changing it does not affect the device.
                return addressParameters;
            }
        }

        public IParameterValueObject AddressParameter
        {
            // Looks up the IP address parameter by ID, limited to the Common.Ethernet interface.
            get { return GetSpecificParameter(ParameterIDs.Ethernet_IP_Address, ConnectorInterfaces.COMMON_ETHERNET); }
        }

        public IParameterValueObject BaudrateParameter
        {
            // Always null, so no baudrate is offered for this device.
            get { return null; }
        }

        #endregion


        #region IPortManager Members

        public Color PortColor
        {
            get { return NetworkColorCoding.EthernetColor; }
        }

        public System.Windows.Media.Brush PortColorBrush
        {
            get { return NetworkColorCoding.EthernetColorBrush; }
        }

        #endregion
    }
}
