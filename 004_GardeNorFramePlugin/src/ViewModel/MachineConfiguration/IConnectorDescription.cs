/*
 * Describes a named, indexed connector identified by a Guid, which can nest child connectors in an
 * observable collection.
 */
using System;
using System.Collections.ObjectModel;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
#pragma warning disable 1574

	public interface IConnectorDescription
	{
		Guid ConnectorGuid { get; set; }

		bool Expandable { get; set; }

		string Name { get; set; }

		int Index { get; set; }

		ObservableCollection<IConnectorDescription> ChildConnectors { get; }

		void AddChildConnector(IConnectorDescription childConnector);

		bool HasChildConnectors { get; }

	}
#pragma warning restore 1574
}
