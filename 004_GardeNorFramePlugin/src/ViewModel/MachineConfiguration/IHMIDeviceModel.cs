using System;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
	/// <summary>
	/// HMI display device model.
	/// </summary>
	public interface IHMIDeviceModel : IDeviceModel
	{
		/// <summary>
		/// GUID of the HMI bus device the HMI display is connected to via its expansion bus connection.
		/// </summary>
		Guid ExpansionBusConnectorGuid { get; set; }
	}
}
