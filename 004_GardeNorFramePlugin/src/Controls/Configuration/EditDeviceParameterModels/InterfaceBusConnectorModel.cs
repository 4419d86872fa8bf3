/*
 * Wraps one bus connector as a selectable tree node whose children are slot-device models, built
 * once in the constructor from the connector's slot devices. Property changes on the connector are
 * relayed under the same names, and the children's default collection view is sorted by ascending
 * Index. SlotDevices and AllMyChildren return the same unsorted collection, while SlotDevicesView
 * exposes the sorted order for binding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Data;
using GardeNor.Frame.Plugin.Controls.Common.SelectableViewModel;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.Controls.Configuration.EditDeviceParameterModels
{
    internal class InterfaceBusConnectorModel : Selectable
    {
        private readonly IInterfaceBusConnector connector;
        private readonly IPLCParameterControl plcParameterControl;
        private readonly SelectableCollection configurationDeviceModels;
        private readonly ICollectionView slotDevicesView;

        public InterfaceBusConnectorModel(
            IInterfaceBusConnector connector,
            IPLCParameterControl pLcParameterControl,
            IDeviceModel model,
            ISelectable parent)
        {
            Parent = parent;
            this.connector = connector;
            this.plcParameterControl = pLcParameterControl;
            configurationDeviceModels = new SelectableCollection("InterfaceBusConnectorModel.SlotDevices") { Parent = this };

            // Copies the slot devices once; this class never rebuilds the children afterwards.
            var deviceList = connector.SlotDevices.ToList();
            deviceList.ForEach(item => configurationDeviceModels.Add(new SlotDeviceModel(item, plcParameterControl, model)));

            var notify = connector as INotifyPropertyChanged;
            // Connectors without INotifyPropertyChanged are still shown, but their changes are not
            // relayed.
            if (notify != null)
            {
                notify.PropertyChanged += (sender, args) => NotifyPropertyChanged(args.PropertyName);
            }
            var sortDescription = new SortDescription("Index", ListSortDirection.Ascending);
            // The default view is shared, so this sort applies wherever SlotDevices is bound
            // through its default view.
            slotDevicesView = CollectionViewSource.GetDefaultView(configurationDeviceModels);
            // The sort reads a property named Index on each child by name, so a child without it
            // cannot be sorted.
            slotDevicesView.SortDescriptions.Add(sortDescription);
        }

        /// <summary>
        /// Leaves Parent null, for a connector used as a root node.
        /// </summary>
        public InterfaceBusConnectorModel(IInterfaceBusConnector connector, IPLCParameterControl plcParameterControl, IDeviceModel model)
            : this(connector, plcParameterControl, model, null)
        {

        }

        public IInterfaceBusConnector Connector
        {
            get { return connector; }
        }

        public Guid ConnectorGuid
        {
            get { return connector.ConnectorGuid; }
        }

        public SelectableCollection SlotDevices
        {
            get { return configurationDeviceModels; }
        }

        public ICollectionView SlotDevicesView
        {
            get { return slotDevicesView; }
        }

        public string Name
        {
            get { return connector.Name; }
        }

        
        public ICommand Command
        {
            // Each read builds a new command that opens the editor for this connector's project
            // handle and GUID.
            get { return new Command(() => this.plcParameterControl.ShowObjectEditorDialog(this.connector.ProjectHandle, this.connector.ConnectorGuid)); }
        }

        public override ICollection<ISelectable> AllMyChildren()
        {
            return configurationDeviceModels;
        }

        public override string Id
        {
            // Uses the connector name as Id, so two connectors with the same name get equal Ids.
            get { return connector.Name; }
        }

       
    }
}
