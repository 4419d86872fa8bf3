/*
 * A writable parameter tied to a device model.
 */
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.CoDeSys
{
	public interface IParameterValueObject2 : IParameterValueObject
	{
		/// <summary>
		/// new hides the inherited read-only Value behind a settable one.
		/// </summary>
		new string Value { get; set; }
		IDeviceModel DeviceModel { get; }
		void UpdateParameterElement(IParameterValueObject parameterElement);

	}
}
