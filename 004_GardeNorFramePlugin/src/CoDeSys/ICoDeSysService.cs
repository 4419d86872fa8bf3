/*
 * Writes a new string value for a parameter, either on a device model or on a connection port.
 */
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.CoDeSys
{
	/// <summary>
	/// Maps a connection port to its IPortManager, so callers can pass the lookup in as a delegate.
	/// </summary>
	public delegate IPortManager GetPortManagerOfPortEventHandler(IConnectionPort connectionPort);
	
	public interface ICoDeSysService
	{
		void SetParameterValueObjectInDevice(IDeviceModel deviceModel, IParameterValueObject parameterToSet, string newParameterValue);

		void SetParameterValueObjectInConnector(IConnectionPort connectionPort, IParameterValueObject parameterToSet, string newParameterValue);
	}
}
