/*
 * An application on a device, with its Guid, child Guids, POU objects and a settable active flag.
 */
using System;
using System.Collections.ObjectModel;

namespace GardeNor.Frame.Plugin.CoDeSys
{
	public interface IDeviceApplication
	{
		string Name { get; }
		Guid ObjectGuid { get; }
		bool IsActiveApplication { get; set; }
		Guid[] ChildGuids { get; }
		ObservableCollection<POUObject> PouObjects { get; set; }
	}
}
