/*
 * Collects communication conflicts as message strings together with the bus device models
 * involved. A conflict can be added from an object and a parameter value, from a device with a
 * message, or as a bare message.
 */
using System.Collections.Generic;

using GardeNor.Frame.Plugin.CoDeSys;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
	public interface IConflictsInformationObject
	{
		#region properties

		ICollection<string> ConflictDetailsMessages { get; }

		ICollection<IBusDeviceModel> BusDevicesWithConflicts { get; }

		#endregion properties

		void AddConflict(object conflictingObject, IParameterValueObject conflictingParameter);

		void AddConflictMessage(IBusDeviceModel deviceModel, string message);

		void AddConflictMessage(string message);

		/// <summary>
		/// Takes another conflicts object and returns an IConflictsInformationObject, so callers
		/// should continue with the returned instance.
		/// </summary>
		IConflictsInformationObject MergeCommunicationConflicstObjects(IConflictsInformationObject conflictsInformationObjectToMergeThisConflictsTo);

		void AddConflictingDevice(IBusDeviceModel deviceModel);
	}


}
