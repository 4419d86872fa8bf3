/*
 * Updates a device version by Guid, with checks for updateable and old versions.
 */
using System;

namespace GardeNor.Frame.Plugin.CoDeSys
{
	public interface IUpdateDeviceVersion
	{
		void UpdateVersion(Guid deviceGuid);
		bool IsUpdateable(Guid deviceGuid);
		bool IsOldVersion(Guid deviceGuid);
	}
}
