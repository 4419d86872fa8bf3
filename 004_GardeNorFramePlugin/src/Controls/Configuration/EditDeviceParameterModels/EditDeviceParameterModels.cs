/*
 * Selectable connectors for the device parameter editor: each has an index, a name and a command,
 * and a collection connector holds children added by index.
 */
using System.Collections.Generic;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using GardeNor.Frame.Plugin.CoDeSys;
using System.Windows.Input;
using System;
using System.Windows;
using GardeNor.Frame.Plugin.Controls.Common.SelectableViewModel;
using log4net;

namespace GardeNor.Frame.Plugin.Controls.Configuration.EditDeviceParameterModels
{
	internal interface ISelectableConnector : ISelectable
	{
		int Index { get; }

		string ConnectorName { get; }

		ICommand Command { get; }
	}

	internal interface ISelectableConnectorCollection : ISelectableConnector
	{
		string CollectionId { get; }

		/// <summary>
		/// Children are added through AddChildIndexed, while Children itself is typed as
		/// ISelectable.
		/// </summary>
		void AddChildIndexed(ISelectableConnector child);

		ICollection<ISelectable> Children { get; }
	}
}
