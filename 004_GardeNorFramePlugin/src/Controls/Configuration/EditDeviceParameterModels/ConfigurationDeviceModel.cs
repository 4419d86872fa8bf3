/*
 * Wraps one device model as a selectable node in the configuration tree and builds, recursively, a
 * child node for every embedded function, embedded I/O, TM5 module, expert I/O, local connector
 * device, expansion module and soft motion entry the model reports. Each child list is a
 * SelectableCollection whose default WPF collection view is sorted by ascending Index, so bindings
 * show items in device order without reordering the list itself. Property changes on the model are
 * re-raised on the wrapper, and the command properties pass the model, or one of its object Guids,
 * to the parameter control to open an editor dialog. Subclasses change the main dialog by
 * overriding GetSpecializedCommand and change the child list by overriding AllMyChildren.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GardeNor.Frame.Plugin.Controls.Common;
using GardeNor.Frame.Plugin.Controls.Common.SelectableViewModel;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using System.Windows.Data;
using System.Windows.Input;

namespace GardeNor.Frame.Plugin.Controls.Configuration.EditDeviceParameterModels
{
    internal class ConfigurationDeviceModel : Selectable
    {
        /// <summary>
        /// Shared with every child wrapper created here and captured by all command lambdas to open
        /// dialogs; subclasses also read it.
        /// </summary>
        protected readonly IPLCParameterControl plcParameterControl;
        /// <summary>
        /// The wrapped device; every displayed value and the Id are read from it on demand rather
        /// than copied into fields.
        /// </summary>
        protected readonly IDeviceModel model;
        /// <summary>
        /// Each SelectableCollection below is paired with its sorted default view: the collection
        /// holds the child wrappers, and the view is what bindings use for ordered display.
        /// </summary>
        private readonly SelectableCollection embeddedFunctions;
        private readonly ICollectionView embeddedFunctionsView;
        private readonly SelectableCollection embeddedIOs;
        private readonly ICollectionView embeddedIOsView;
        private readonly SelectableCollection tm5;
        private readonly ICollectionView tm5View;
        private readonly SelectableCollection expertIOs;
        private readonly ICollectionView expertIOsView;
        private readonly SelectableCollection localConnectorDevices;
        private readonly ICollectionView localConnectorDevicesView;
        private readonly SelectableCollection expansionModuleDevices;
        private readonly ICollectionView expansionModuleDevicesView;
        private readonly CommunicationModel communicationModel;
        private readonly ParametersModel parametersModel;
        private readonly AnalogIOModel embeddedAnalogIOModel;
        private readonly SelectableCollection softMotionGeneral;
        private readonly ICollectionView softMotionGeneralView;

        public ConfigurationDeviceModel(IDeviceModel deviceModel, IPLCParameterControl plcParameterControl) : this(deviceModel, plcParameterControl, null)
        {
        }

        public ConfigurationDeviceModel(IDeviceModel deviceModel, IPLCParameterControl plcParameterControl, ISelectable parent)
        {
            Parent = parent;
            this.plcParameterControl = plcParameterControl;
            this.parent = parent;
            model = deviceModel;
            // Changes are forwarded only when there is a model; each
            // one is re-raised under the same property name, so bindings to CustomName, Index or
            // DeviceType refresh.
            INotifyPropertyChanged propertyChangedModel = deviceModel;
            if (propertyChangedModel != null)
            {
                propertyChangedModel.PropertyChanged += (sender, args) => NotifyPropertyChanged(args.PropertyName);
            }
            // Each child device becomes its own ConfigurationDeviceModel, whose constructor builds
            // that device's children in turn, so the whole subtree is built here. The string
            // becomes the collection's Id, and the items get a null parent while the collection's
            // Parent points back to this node.
            embeddedFunctions = MakeFrom(model.EmbeddedFunctions, this.plcParameterControl, this, "ConfiugrationModel.EmbeddedFunctions");
            embeddedIOs = MakeFrom(model.EmbeddedIOs, this.plcParameterControl, this, "ConfigurationModel.EmbeddedIOs");
            tm5 = MakeFrom(model.TM5, this.plcParameterControl, this, "ConfigurationModel.TM5");
            // Expert I/O and soft motion entries use their own wrapper types through separate
            // factories; apart from that they follow the same pattern as MakeFrom.
            expertIOs = MakeFromExpertIO(model.ExpertIOs, this.plcParameterControl, this, "ConfigrationModel.ExpertIOs");
            localConnectorDevices = MakeFrom(model.LocalConnectorDevices, this.plcParameterControl, this, "ConfigurationModel.LocalConnectors");
            // The three-argument call selects the private expansion-module overload, which
            // supplies a fixed collection Id.
            expansionModuleDevices = MakeFrom(model.ExpansionModuleDevices, this.plcParameterControl, this);
            // These three single models take the whole device model rather than a list, and each
            // is linked to this node as its parent.
            communicationModel = new CommunicationModel(model, this.plcParameterControl) {Parent = this};
            parametersModel = new ParametersModel(model, this.plcParameterControl) {Parent = this};
            embeddedAnalogIOModel = new AnalogIOModel(model, this.plcParameterControl) {Parent = this};
            softMotionGeneral = MakeFromSoftMotion(model.SoftMotionGeneral, this.plcParameterControl, this, "ConfigurationModel.SoftMotionGeneral");
            // One SortDescription instance is reused for every view and sorts by each item's Index
            // property; for example, items with Index 3, 1, 2 appear as 1, 2, 3. Only the view is
            // sorted, and the underlying collection keeps insertion order.
            var sortDescription = new SortDescription("Index", ListSortDirection.Ascending);
            // GetDefaultView returns the view WPF uses when a control binds directly to the
            // collection, so the sort applies there as well as through the View properties.
            expertIOsView = CollectionViewSource.GetDefaultView(expertIOs);
            expertIOsView.SortDescriptions.Add(sortDescription);
            embeddedFunctionsView = CollectionViewSource.GetDefaultView(embeddedFunctions);
            embeddedFunctionsView.SortDescriptions.Add(sortDescription);
            embeddedIOsView = CollectionViewSource.GetDefaultView(embeddedIOs);
            embeddedIOsView.SortDescriptions.Add(sortDescription);
            tm5View = CollectionViewSource.GetDefaultView(tm5);
            tm5View.SortDescriptions.Add(sortDescription);
            localConnectorDevicesView = CollectionViewSource.GetDefaultView(localConnectorDevices);
            localConnectorDevicesView.SortDescriptions.Add(sortDescription);
            expansionModuleDevicesView = CollectionViewSource.GetDefaultView(expansionModuleDevices);
            expansionModuleDevicesView.SortDescriptions.Add(sortDescription);
            softMotionGeneralView = CollectionViewSource.GetDefaultView(softMotionGeneral);
            softMotionGeneralView.SortDescriptions.Add(sortDescription);
        }

        /// <summary>
        /// Main edit command. A new Command is created on every read, and its target is chosen by
        /// the virtual GetSpecializedCommand.
        /// </summary>
        public ICommand Command
        {
            get { return GetSpecializedCommand(); }
        }

        /// <summary>
        /// Each of these section commands passes the project handle and one section's object Guid,
        /// both read when the command runs, so the dialog opens on that section rather than on the
        /// device.
        /// </summary>
        public ICommand ExpertIOCommand
        {
            get { return new Command(() => plcParameterControl.ShowObjectEditorDialog(model.ProjectHandle, model.ExpertIOGuid)); }
        }

        public ICommand EmbeddedIOCommand
        {
            get { return new Command(() => plcParameterControl.ShowObjectEditorDialog(model.ProjectHandle, model.EmbeddedIOGuid)); }
        }

        public ICommand Tm5Command
        {
            get { return new Command(() => plcParameterControl.ShowObjectEditorDialog(model.ProjectHandle, model.Tm5Guid)); }
        }

        public ICommand LocalConnectorsCommand
        {
            get { return new Command(() => plcParameterControl.ShowObjectEditorDialog(model.ProjectHandle, model.LocalConnectorsGuid)); }
        }

        /// <summary>
        /// Soft motion passes the whole device model instead of a Guid.
        /// </summary>
        public ICommand SoftMotionGeneralCommand
        {
            get { return new Command(() => plcParameterControl.ShowSoftMotionGeneralEditorDialog(model)); }
        }

        /// <summary>
        /// The default opens the general device editor; SlotDeviceModel overrides this to open the
        /// slot dialog instead.
        /// </summary>
        protected virtual ICommand GetSpecializedCommand()
        {
            return new Command(() => plcParameterControl.ShowDeviceEditorDialog(model));
        }

        public CommunicationModel Communication
        {
            get { return communicationModel; }
        }

        public ParametersModel Parameters
        {
            get { return parametersModel; }
        }

        public AnalogIOModel EmbeddedAnalogIO
        {
            get { return embeddedAnalogIOModel; }
        }

        public string CustomName
        {
            get
            {
                return model.CustomName;
            }
        }

        public int Index
        {
            get { return model.Index; }
        }

        public DeviceTypes DeviceType { get { return model.DeviceType; } }

        public SelectableCollection EmbeddedFunctions
        {
            get { return embeddedFunctions; }
        }

        public ICollectionView EmbeddedFunctionsView
        {
            get { return embeddedFunctionsView; }
        }

        public SelectableCollection EmbeddedIOs
        {
            get { return embeddedIOs; }
        }

        public ICollectionView EmbeddedIOsView
        {
            get { return embeddedIOsView; }
        }

        public SelectableCollection TM5
        {
            get { return tm5; }
        }

        public ICollectionView Tm5View
        {
            get { return tm5View; }
        }

        public SelectableCollection ExpertIOs
        {
            get { return expertIOs; }
        }

        public ICollectionView ExpertIOsView
        {
            get { return expertIOsView; }
        }

        public SelectableCollection LocalConnectorDevices
        {
            get { return localConnectorDevices; }
        }

        public ICollectionView LocalConnectorDevicesView
        {
            get { return localConnectorDevicesView; }
        }

        public SelectableCollection ExpansionModuleDevices
        {
            get { return expansionModuleDevices; }
        }

        public ICollectionView ExpansionModuleDevicesView
        {
            get { return expansionModuleDevicesView; }
        }

        public SelectableCollection SoftMotionGeneral
        {
            get { return softMotionGeneral; }
        }

        public ICollectionView SoftMotionGeneralView
        {
            get { return softMotionGeneralView; }
        }

        /// <summary>
        /// Returns false when there is no model as well as when the model reports false.
        /// </summary>
        public bool HandlesSoftMotionGeneralDevices
        {
            get { return model != null && model.HandlesSoftMotionGeneralDevices; }
        }

        /// <summary>
        /// Wraps every item in ConfigurationExpansionModuleDeviceModel. ToList takes a snapshot, so
        /// later changes to the source enumerable are not reflected in the collection.
        /// </summary>
        private static SelectableCollection MakeFrom(IEnumerable<IExpansionModuleDeviceModel> collection, IPLCParameterControl plcParameterControl, ISelectable parent)
        {
            var selectableCollection = new SelectableCollection("ConfigurationDeviceModel.ExpansionModules") {Parent = parent};
            collection.ToList().ForEach(item => selectableCollection.Add(new ConfigurationExpansionModuleDeviceModel(item, plcParameterControl)));
            return selectableCollection;
        }

        /// <summary>
        /// Returns an empty collection for an empty source; a null source throws at ToList.
        /// </summary>
        internal static SelectableCollection MakeFrom(IEnumerable<IDeviceModel> collection, IPLCParameterControl plcParameterControl, ISelectable parent, string collectionId)
        {
            var selectableCollection = new SelectableCollection(collectionId) {Parent = parent};
            collection.ToList().ForEach(item => selectableCollection.Add(new ConfigurationDeviceModel(item, plcParameterControl)));
            return selectableCollection;
        }

        internal static SelectableCollection MakeFromExpertIO(IEnumerable<IDeviceModel> collection, IPLCParameterControl plcParameterControl, ISelectable parent, string collectionId)
        {
            var selectableCollection = new SelectableCollection(collectionId) {Parent = parent};
            collection.ToList().ForEach(item => selectableCollection.Add(new ExpertIOConfigurationDeviceModel(item, plcParameterControl)));
            return selectableCollection;
        }

        internal static SelectableCollection MakeFromSoftMotion(IEnumerable<IDeviceModel> collection, IPLCParameterControl plcParameterControl, ISelectable parent, string collectionId)
        {
            var selectableCollection = new SelectableCollection(collectionId) {Parent = parent};
            collection.ToList().ForEach(item => selectableCollection.Add(new SoftMotionGeneralModel(item, plcParameterControl)));
            return selectableCollection;
        }

        protected Guid ObjectGuid
        {
            get { return model.ObjectGuid; }
        }

        /// <summary>
        /// Builds a new list on each call, in a fixed order that mixes the child collections with
        /// the three single models, so callers can change the returned list without affecting this
        /// node.
        /// </summary>
        public override ICollection<ISelectable> AllMyChildren()
        {
            var allMyChildren = new List<ISelectable>
            {
                EmbeddedFunctions,
                EmbeddedIOs,
                EmbeddedAnalogIO,
                ExpertIOs,
                TM5,
                LocalConnectorDevices,
                ExpansionModuleDevices,
                SoftMotionGeneral,
                Communication,
                Parameters
            };
            return allMyChildren;
        }

        /// <summary>
        /// Pairs an object Guid with a selection flag.
        /// </summary>
        internal class GuidToSelected
        {
            public Guid Guid { get; set; }

            public bool IsSelected { get; set; }
        }

        /// <summary>
        /// The Id comes from the device's object Guid, so two wrappers around the same device share
        /// an Id.
        /// </summary>
        public override string Id
        {
            get { return model.ObjectGuid.ToString(); }
        }
    }
}
