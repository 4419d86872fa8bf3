/*
 * Changes a device by Guid, with a separate check whether that device can be changed.
 */
using System;

namespace GardeNor.Frame.Plugin.CoDeSys
{
	public interface IChangeDevice
	{
		void Change(Guid deviceGuid);
		bool IsChangeable(Guid deviceGuid);
	}
}
