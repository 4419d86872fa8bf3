/*
 * Models an ASi slave device as a bus device whose single virtual connection port wraps the
 * device's first implicit connector. Its bus address comes from one device-specific parameter and
 * is exposed both as a raw value object and as display text; it exposes no baud rate.
 */
using System.Collections.Generic;
using System.Linq;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.Configuration;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    public class ASISlaveDeviceModel : DeviceModel, IBusDeviceModel, IDeviceModelWithOneExplicitVirtualConnectionPort
    {
        private readonly IConnectionPort virtualConnectionPort;

        public ASISlaveDeviceModel(IDevice device) : base(device)
        {
            // Requires at least one implicit connector; First throws InvalidOperationException
            // when the collection is empty.
            IExplicitAndImplicitConnector theASIConnector = ImplicitConnectors.First();
            virtualConnectionPort = new ASIConnectionPort(theASIConnector);
            virtualConnectionPort.TooltipText = virtualConnectionPort.Name;
            VirtualConnectionPorts.Add(virtualConnectionPort);
        }
        public IConnectionPort VirtualConnectionPort
        {
            get { return virtualConnectionPort; }
        }

        /// <summary>
        /// Builds a new one-element list on each access, so callers cannot change the device's
        /// parameters by editing the returned list.
        /// </summary>
        public ICollection<IParameterElement> AddressParameters
        {
            get
            {
                var addressParameters = new List<IParameterElement>
                                            {
                                                GetSpecificParameter(
                                                    Domain.EnumerationsAndConstants.ParameterIDs.ASi_SlaveDevice_Address,
                                                    new [] {"Common.ASiMaster"})
                                            };
                return addressParameters;
            }
        }

        public IParameterValueObject AddressParameter
        {
            get
            {
                // The first sub-element holds the address value. Null is returned when the lookup
                // yields no element or the element has no sub-elements.
                IParameterElement defaultAdressParameter = AddressParameters.First();
                if (defaultAdressParameter != null && defaultAdressParameter.SubElements.Count > 0)
                    return defaultAdressParameter.SubElements.First();

                return null;
            }
        }

        public IParameterValueObject BaudrateParameter
        {
            get { return null; }
        }

        public string AddressAtBus
        {
            get
            {
                IParameterValueObject parameterValue = AddressParameter;
                if (parameterValue != null)
                {
                // Prefixes the converted address with @. The property returns null when there is
                // no address value.
                return string.Format("@{0}",
                                     ASIAddressConversion.ConvertToASIAddressFormat(parameterValue.Value));
                }
                return null;
            }
        }
    }
}
