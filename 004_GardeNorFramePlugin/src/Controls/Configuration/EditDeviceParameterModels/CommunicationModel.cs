/*
 * Presents one device's communication hardware as a selectable node with two child collections,
 * its connection ports and its interface bus connectors, built from per-item models that all
 * receive the parameter control. Each collection also gets a sorted default collection view for
 * binding. Property changes from the device model are raised again from this object. The Id is
 * built from the device's ObjectGuid, so saved selection snapshots match the same device again.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using GardeNor.Frame.Plugin.Controls.Common.SelectableViewModel;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.Controls.Configuration.EditDeviceParameterModels
{
    class CommunicationModel : Selectable
    {
        private readonly SelectableCollection interfaceBusConnectors;
        private readonly ICollectionView interfaceBusConnectorsView;
        private readonly SelectableCollection connectionPorts;
        private readonly ICollectionView connectionPortsView;
        /// <summary>
        /// Passed on to every port, protocol and connector model built here.
        /// </summary>
        private readonly IPLCParameterControl plcParameterControl;
        private readonly IDeviceModel model;

        public CommunicationModel(IDeviceModel deviceModel, IPLCParameterControl plcParameterControl)
        {
            this.plcParameterControl = plcParameterControl;
            model = deviceModel;
            INotifyPropertyChanged notifyChange = deviceModel;
            if (notifyChange != null)
            {
                // Forwarding happens only when there is a device model;
                // names pass through unchanged, so a device change to Index reaches bindings on
                // this object's Index.
                notifyChange.PropertyChanged += (sender, args) => NotifyPropertyChanged(args.PropertyName);
            }

            connectionPorts = MakeFrom(model.ConnectionPorts, model.VirtualConnectionPorts, this.plcParameterControl, this);
            interfaceBusConnectors = MakeFrom(model.InterfaceBusConnectors, this.plcParameterControl, deviceModel, this);

            var sortDescription1 = new SortDescription("Name", ListSortDirection.Ascending);
            // GetDefaultView returns the single default view WPF keeps for each collection
            // instance, so the Name sort applies to every binding that uses the collection without
            // its own view; the collection's own order, which selection uses, does not change.
            connectionPortsView = CollectionViewSource.GetDefaultView(connectionPorts);
            connectionPortsView.SortDescriptions.Add(sortDescription1);

            var sortDescription2 = new SortDescription("Index", ListSortDirection.Ascending);
            // Connectors are sorted by Index rather than by name.
            interfaceBusConnectorsView = CollectionViewSource.GetDefaultView(interfaceBusConnectors);
            interfaceBusConnectorsView.SortDescriptions.Add(sortDescription2);
        }

        public DeviceTypes DeviceType
        {
            get
            {
                return model.DeviceType;
            }
        }

        public int Index
        {
            get
            {
                return model.Index;
            }
        }

        // connection ports configuration
        public SelectableCollection ConnectionPorts
        {
            get
            {
                return connectionPorts;
            }
        }

        public ICollectionView ConnectionPortsView
        {
            get
            {
                return connectionPortsView;
            }
        }

        // interface bus connectors configuration
        public SelectableCollection InterfaceBusConnectors
        {
            get
            {
                return interfaceBusConnectors;
            }
        }

        public ICollectionView InterfaceBusConnectorsView
        {
            get
            {
                return interfaceBusConnectorsView;
            }
        }

        /// <summary>
        /// Physical ports: an Ethernet port gets an Ethernet model, plus a double manager protocols
        /// child only when PossibleInterfacesForInsert is true; any other port always gets a
        /// generic model with a protocols child. Protocol Ids extend the port model Id, so Id P
        /// gives P.Protocols.
        /// </summary>
        private static SelectableCollection MakeFrom(IEnumerable<IConnectionPort> connectionPortsCollection, IEnumerable<IConnectionPort> virtualConnectionPortsCollection, IPLCParameterControl plcParameterControl, ISelectable parent)
        {
            var selectableCollection = new SelectableCollection("CommunicationModel.ConnectionPorts")
            {                
                Parent = parent
            };
            connectionPortsCollection.ToList().ForEach(item =>
                                                           {
                                                               var ethernetPort = item as EthernetConnectionPort;
                                                               if (ethernetPort != null)
                                                               {
                                                                   var model = new GenericConnectionPortModel(ethernetPort, plcParameterControl);
                                                                   if(ethernetPort.PossibleInterfacesForInsert)
                                                                   {
                                                                       model.Protocols = new DoubleManagerProtocolsModel(ethernetPort, model.Id + ".Protocols", plcParameterControl);
                                                                   }                                                                       
                                                                   selectableCollection.Add(model);
                                                               }
                                                               else
                                                               {
                                                                   var model = new GenericConnectionPortModel(item, plcParameterControl);
                                                                   model.Protocols = new ProtocolsModel(item, model.Id + ".Protocols", plcParameterControl);
                                                                   selectableCollection.Add(model);
                                                               }
                                                           });
            // Virtual ports: only ProfibusConnectionPort entries are kept, as generic models with
            // no protocols child; any other virtual port type is dropped.
            virtualConnectionPortsCollection.ToList().ForEach(item =>
            {
                var ethernetPort = item as ProfibusConnectionPort;
                if (ethernetPort != null)
                {
                    var model = new GenericConnectionPortModel(item, plcParameterControl)
                                    {
                                        Protocols = null
                                    };                                    
                    selectableCollection.Add(model);
                }
                
            });
            return selectableCollection;
        }

        /// <summary>
        /// Each connector model also receives the device model, and items keep their source order.
        /// </summary>
        private static SelectableCollection MakeFrom(IEnumerable<IInterfaceBusConnector> collection, IPLCParameterControl plcParameterControl, IDeviceModel deviceModel, ISelectable parent)
        {
            var selectableCollection = new SelectableCollection("CommunicationModel.InterfaceBusConnectors")
            {
                Parent = parent
            };
            collection.ToList().ForEach(item => selectableCollection.Add(new InterfaceBusConnectorModel(item, plcParameterControl, deviceModel)));
            return selectableCollection;
        }

        /// <summary>
        /// A new collection is built on every call, with connectors first, so when both collections
        /// yield a selected node from a snapshot, GetSelected returns the one from the ports.
        /// </summary>
        public override ICollection<ISelectable> AllMyChildren()
        {
            return new System.Collections.ObjectModel.Collection<ISelectable> { interfaceBusConnectors, connectionPorts };
        }

        /// <summary>
        /// With ObjectGuid G the Id is G-Communication, and ApplySelection only restores snapshots
        /// that carry this exact Id.
        /// </summary>
        public override string Id
        {
            get { return model.ObjectGuid + "-Communication"; }
        }
    }
}
