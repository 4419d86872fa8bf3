/*
 * Extends the single-virtual-port device model with address parameter elements and with separate
 * address and baud-rate parameter values.
 */
using System.Collections.Generic;

using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.Configuration;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
	public interface IBusDeviceModel : IDeviceModelWithOneExplicitVirtualConnectionPort
	{
		ICollection<IParameterElement> AddressParameters { get; }

		IParameterValueObject AddressParameter { get; }

		IParameterValueObject BaudrateParameter { get; }
	}
}
