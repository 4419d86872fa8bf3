/*
 * Keeps the machine layout: initialises device models, stores layout items and a layout picture,
 * creates devices outside CoDeSys, and corrects a device position against the others.
 */
using System.Collections.Generic;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using System.IO;

namespace GardeNor.Frame.Plugin.CoDeSys
{
	public interface IMachineLayoutManager
	{	
		void InitializeDevices(IList<IDeviceModel> deviceModels);
		
		void PersistMachineLayout(List<IMachineConfigurationItem> layoutObjects, bool allowSetDirty);

		void CheckAndCorrectDeviceModelPosition(IEnumerable<IDeviceModel> deviceModels, IDeviceModel deviceModel);

		IList<IConnectionModel> DeviceConnections();

		INonCoDeSysDeviceModel CreateNewNonCoDeSysDevice(int type, string customName, System.Guid objectGuid);

		ICollection<INonCoDeSysDeviceModel> InitializeCustomDevices();
		
		void PersistLayoutPicture(Stream picture, bool allowSetDirty);

		/// <summary>
		/// This variant also receives the connection models, so a corrected position can take lines
		/// into account as well as devices.
		/// </summary>
		void CheckAndCorrectDeviceModelPositionIncludingConnectionLines(IEnumerable<IDeviceModel> deviceModels, IEnumerable<IConnectionModel> connectionModels, IDeviceModel deviceModelToCheck);

		bool AllowOverlappingLinesInRouting { get; set;}
	}
}
