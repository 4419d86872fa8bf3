using System;
using System.Collections.ObjectModel;

using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
	/// <summary>
	/// Network bus drawn as a device; it manages ports for the bus devices connected to it and
	/// records their conflicts.
	/// </summary>
	public interface INetworkBus : IPortManager, IBusDeviceModel
	{
		IConnectionPort ConnectionPortToDevice { get; }

		IConflictsInformationObject CommunicationConflictsInformation { get; set; }

		/// <summary>
		/// Limit on how many objects may be connected; HasFreeConnectionPort reports whether
		/// another one fits.
		/// </summary>
		int MaxBusObjects { get; set; }

		DeviceTypes BusType { get; }

		bool HasFreeConnectionPort { get; }

		/// <summary>
		/// Whether devices may be dropped straight onto the bus; this route sets IsBusBlocked until
		/// the connection is complete.
		/// </summary>
		bool AllowToDirectlyAddDevices { get; }

		void RemoveObjectFromBus(IBusDeviceModel objectToRemove);

		bool HasSomeAddressConflicts { get; set; }

		bool HasSomePhysicalConflicts { get; set; }

		/// <summary>
		/// Returns the connection model created between the bus and the added object.
		/// </summary>
		IConnectionModel AddObjectToBus(IBusDeviceModel objectToAdd);

		IConnectionModel CreateConnectionBetweenBusAndDeviceModel(IBusDeviceModel busDeviceModel);

		/// <summary>
		/// GUIDs of the devices connected to this bus, kept so that the bus can be saved and
		/// restored.
		/// </summary>
		ObservableCollection<Guid> ConnectedObjectsGuids { get; }

		IConnectionModel ConnectDeviceModelToBus(Guid deviceModelGuid, IConnectionPort devicePortToConnectWithBus);

		/// <summary>
		/// This flag indicates if the bus is in a special state in which it can not be saved.
		/// When this is true adding of new devices to the bus connections has be be refused by all device manager 
		/// implementations and the workspace needs to be locked for all user interaction. This is because we support direct 
		/// device drag'n drop (without dissolving the bus) and in this case all connections are created manually. If the 
		/// bus would be saved in the middle of such a connect process it would lead to errors when the workspace is loaded 
		/// again. The program logic guarantees that when the user has successfully finished the connect process, the flag 
		/// is set to false.
		/// </summary>
		bool IsBusBlocked { get; set; }

		/// <summary>
		/// This property indicates if there are some device which have been directly added before and the connection to 
		/// the bus still has to be made manually.
		/// It does <b>NOT</b> indicate if the bus can be saved. If it should be saved don't use this property, use IsBusBlocked.
		/// </summary>
		bool BusIsBlockedWhenDeviceIsDirectlyAdded { get; }

		/// <summary>
		/// Connected devices that the bus consistency checks leave out.
		/// </summary>
		ObservableCollection<Guid> ConnectedObjectsNoConsistencyCheck { get; }

		/// <summary>
		/// To be called by the workspace when a device was directly added to the bus. The workspace does the visual part
		/// of the connecting to the bus.
		/// </summary>
		void PerformActionBeforeADeviceWasDirectlyAdded();

		/// <summary>
		/// Both the device GUID and the virtual port leading to it are needed to remove the
		/// connection.
		/// </summary>
		void RemoveConnectedDeviceModelFromBus(Guid connectedDeviceModel, IConnectionPort virtualPortToDevice);
    }
}
