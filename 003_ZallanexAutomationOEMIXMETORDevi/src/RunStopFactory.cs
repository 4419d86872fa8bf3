namespace Zallanex.Automation.OEM.IXMETORDeviceEditor
{
	#region using...
	using System;

	using _3S.CoDeSys.Core.Components;
	using _3S.CoDeSys.DeviceEditor;
	using _3S.CoDeSys.DeviceObject;
	using _3S.CoDeSys.Core.Device;
	#endregion
	
	[TypeGuid("{D49763B0-2D26-42df-B16E-DA38E17D9DF5}")]
	public class RunStopFactory : IDeviceEditorFactory
	{
		/// <summary>
		/// Only these two device types can be claimed.
		/// </summary>
		private const int ControllerGroupType = 4096;
		private const int ControllerDeviceType = 4102;

		/// <summary>
		/// Returns a runStop device editor.
		/// </summary>
		public IDeviceEditor Create(IDeviceObject deviceObject, HideParameterDelegate paramFilter)
		{
			// A new editor on every call, with no state shared between devices.
			return new RunStopEditor();
		}
		
		/// <summary>
		/// Returns an match for the specified device.
		/// </summary>
		/// <param name="deviceObject">The device inspected</param>
		/// <returns>-1 if this factory does not fit for his device</returns>
		public int GetMatch(IDeviceObject deviceObject)
		{
			if (deviceObject == null)
			{
				throw new ArgumentNullException("deviceObject");
			}
			
			// Module identifications are refused before the type check, so a module never gets
			// this editor whatever its type number.
			if (deviceObject.DeviceIdentification is IModuleIdentification)
			{
				return -1;
			}
			
			if (deviceObject.DeviceIdentification.Type != ControllerGroupType
			    && deviceObject.DeviceIdentification.Type != ControllerDeviceType)
			{
				return -1;
			}
			
			// The identifier is upper-cased first, so the prefix test ignores case.
			if (!deviceObject.DeviceIdentification.Id.ToUpper().StartsWith("101A"))
			{
				return -1;
			}
			
			// Any non-negative value claims the device; -1 means the factory does not fit.
			return 200;
		}
	}
}
