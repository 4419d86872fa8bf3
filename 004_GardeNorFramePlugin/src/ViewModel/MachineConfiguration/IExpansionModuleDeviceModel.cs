/*
 * Adds a settable Guid naming the device this model is an expansion to.
 */
using System;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
	public interface IExpansionModuleDeviceModel : IDeviceModel
	{
		Guid GuidOfDeviceThisIsAnExpansionTo { get; set; }
	}
}
