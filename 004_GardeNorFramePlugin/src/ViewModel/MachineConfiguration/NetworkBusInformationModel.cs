/*
 * View model for one network bus and the bus objects connected to it, shown in the machine
 * configuration's bus info area. Most properties pass straight through to the INetworkBus.
 * BusDeviceModels asks the machine model for the connected objects on every read and wraps each
 * one in a new BusObjectViewModel that carries the project model. Each wrapper relays
 * HasAddressConflict change notifications from its device model and unsubscribes in Dispose.
 * GetNameAtRootName labels a device with the root device it hangs under, found by scanning the
 * project's connection models.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
using GardeNor.Frame.Plugin.CoDeSys;
using System.Linq;
using System;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    /// <summary>
    /// Represents the model for the network bus info area.
    /// </summary>
    public class NetworkBusInformationModel
    {
        /// <summary>
        /// Only IsSetupEnabled checks this for null; BusDeviceModels dereferences it directly.
        /// </summary>
        private readonly IMachineConfigurationModel machineModel;
        private readonly INetworkBus networkBus;

        /// <summary>
        /// .ctor
        /// </summary>
        /// <param name="networkBus"></param>
        /// <param name="machineModel"></param>
        public NetworkBusInformationModel(INetworkBus networkBus, IMachineConfigurationModel machineModel)
        {
            this.networkBus = networkBus;
            this.machineModel = machineModel;
        }

        #region Public properties

        public String CustomName
        {
            // Concatenated without a space, for example "Bus1" and "CANbus" give "Bus1(CANbus)".
            get { return NetworkBus.CustomName + "(" + NetworkBus.OriginalDeviceName + ")"; }
        }

        public String Vendor
        {
            get { return NetworkBus.Vendor; }
        }

        public String OrderNumber
        {
            get { return NetworkBus.OrderNumber; }
        }

        public String Description
        {
            get { return NetworkBus.Description; }
        }

        public ICollection<BusObjectViewModel> BusDeviceModels
        {
            // Each read builds new wrappers that subscribe to their device models; this class
            // keeps no reference to them.
            get { return GetBusDeviceModels(); }
        }

        /// <summary>
        /// Return the bus model;
        /// </summary>
        public INetworkBus NetworkBus
        {
            get { return networkBus; }
        }

        public IParameterValueObject BusAddressParameter
        {
            get { return NetworkBus.AddressParameter; }
        }

        public ICollection<IParameterElement> BusAddressParameters
        {
            // Sorted by Name on each read into a new list, so changes to the returned list do not
            // touch the bus's own collection.
            get { return networkBus.AddressParameters.OrderBy(param => param.Name).ToList(); }
        }

        public Boolean IsSetupEnabled
        {
            // Without a machine model, setup is reported as disabled.
            get { return machineModel == null ? false : machineModel.IsEditable; }
        }

        #endregion

        #region Private methods

        private ICollection<BusObjectViewModel> GetBusDeviceModels()
        {
            var deviceModels = machineModel.GetConnectedBusObjects(NetworkBus);
            var busDeviceModels = new Collection<BusObjectViewModel>();
            foreach (var deviceModel in deviceModels)
            {
                // GetProjectModel is read once per device, and the result is handed to each
                // wrapper for root-name lookups.
                busDeviceModels.Add(new BusObjectViewModel(deviceModel, machineModel.GetProjectModel));
            }

            return busDeviceModels;
        }

        #endregion

        #region Nested types

        /// <summary>
        /// Represents a device object ViewModel.
        /// </summary>
        public class BusObjectViewModel : System.ComponentModel.INotifyPropertyChanged, IDisposable
        {
            private readonly IBusDeviceModel busDeviceModel;
            private readonly IProjectModel projectModel;

            /// <summary>
            /// Constructor for <see cref="BusObjectViewModel"/>
            /// </summary>
            /// <param name="busDeviceModel"></param>
            /// <param name="projectModel"></param>
            public BusObjectViewModel(IBusDeviceModel busDeviceModel, IProjectModel projectModel)
            {
                this.busDeviceModel = busDeviceModel;
                this.projectModel = projectModel;

                // Subscribes only when the model is non-null and implements
                // INotifyPropertyChanged; Dispose repeats the same check before unsubscribing.
                if (busDeviceModel != null && busDeviceModel is System.ComponentModel.INotifyPropertyChanged)
                {
                    busDeviceModel.PropertyChanged += this.BusObjectViewModel_PropertyChanged;
                }
            }

            private void BusObjectViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                // Only HasAddressConflict is forwarded; other property changes on the device model
                // raise nothing here.
                if (e.PropertyName == "HasAddressConflict")
                {
                    NotifyPropertyChanged("HasAddressConflict");
                }
            }

            /// <summary>
            /// Custom name
            /// </summary>
            public String Name
            {
                get { return busDeviceModel.CustomName; }
            }

            /// <summary>
            /// Address.
            /// </summary>
            public IParameterValueObject AddressParameter
            {
                get { return busDeviceModel.AddressParameter; }
            }

            /// <summary>
            /// The device's address parameters
            /// </summary>
            public ICollection<IParameterElement> AddressParameters
            {
                get { return busDeviceModel.AddressParameters; }
            }

            /// <summary>
            /// The model's device type.
            /// </summary>
            public DeviceTypes DeviceType
            {
                get { return busDeviceModel.DeviceType; }
            }

            /// <summary>
            /// The model's device image.
            /// </summary>
            public System.Windows.Controls.Image DeviceImage
            {
                get { return busDeviceModel.DeviceImage; }
            }

            /// <summary>
            /// determines whether the device has a bus address conflict
            /// </summary>
            public bool HasAddressConflict
            {
                get { return busDeviceModel.HasAddressConflict; }
            }

            /// <summary>
            /// The name with the root information of the device
            /// </summary>
            public String NameAtRootName
            {
                // Recomputed on every read and never announced through PropertyChanged, so
                // bindings see a new value only when they re-read.
                get { return GetNameAtRootName(busDeviceModel, projectModel); }
            }

            /// <summary>
            /// The mode of the device
            /// </summary>
            public IBusDeviceModel DeviceModel
            {
                get { return busDeviceModel; }
            }


            /// <summary>
            /// Return the name of the device with the root information.
            /// </summary>
            /// <param name="busDeviceModel"></param>
            /// <param name="projectModel"></param>
            /// <returns></returns>
            public static String GetNameAtRootName(IBusDeviceModel busDeviceModel, IProjectModel projectModel)
            {
                // A null projectModel gives no connection models, so the plain name is returned.
                IList<IConnectionModel> connectionModels = projectModel != null ? projectModel.ConnectionModels : new List<IConnectionModel>();
                // Guid.Empty here means no root device has been found yet.
                Guid rootGuid = Guid.Empty;

                // A port matches when it belongs to this device and names a non-empty root other
                // than the device itself. Later matches overwrite earlier ones, so the last
                // matching port wins, with a connection's end port checked after its start port.
                foreach (IConnectionModel connectionModel in connectionModels)
                {
                    if (connectionModel != null)
                    {
                        if (connectionModel.StartConnectionPort != null &&
                            connectionModel.StartConnectionPort.DeviceGuidItBelongsTo == busDeviceModel.ObjectGuid &&
                            connectionModel.StartConnectionPort.RootDeviceGuid != Guid.Empty &&
                            connectionModel.StartConnectionPort.RootDeviceGuid != busDeviceModel.ObjectGuid)
                        {
                            rootGuid = connectionModel.StartConnectionPort.RootDeviceGuid;
                        }

                        if (connectionModel.EndConnectionPort != null &&
                            connectionModel.EndConnectionPort.DeviceGuidItBelongsTo == busDeviceModel.ObjectGuid &&
                            connectionModel.EndConnectionPort.RootDeviceGuid != Guid.Empty &&
                            connectionModel.EndConnectionPort.RootDeviceGuid != busDeviceModel.ObjectGuid)
                        {
                            rootGuid = connectionModel.EndConnectionPort.RootDeviceGuid;
                        }
                    }
                }

                if (rootGuid != Guid.Empty && projectModel != null)
                {
                    IDeviceModel rootModel = projectModel.GetDeviceModel(rootGuid);
                    if (rootModel != null)
                    {
                        // For example, a device "Valve1" whose root device is named "Controller"
                        // gives "Valve1(@Controller)".
                        return busDeviceModel.CustomName + "(@" + rootModel.CustomName + ")";
                    }
                }

                // Reached when no matching port was found, there is no project model, or the root
                // GUID is not known to the project.
                return busDeviceModel.CustomName;
            }

            #region INotifyPropertyChanged Members

            /// <summary>
            /// <see cref="System.ComponentModel.INotifyPropertyChanged"/>
            /// </summary>
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Raises the <see cref="PropertyChanged"/> event.
            /// </summary>
            protected void NotifyPropertyChanged(string info)
            {
                // The event is raised only when at least one handler is attached.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
                }
            }

            #endregion

            #region IDisposable Members

            /// <summary>
            /// <see cref="IDisposable"/>
            /// </summary>
            public void Dispose()
            {
                if (busDeviceModel != null && busDeviceModel is System.ComponentModel.INotifyPropertyChanged)
                {
                    busDeviceModel.PropertyChanged -= this.BusObjectViewModel_PropertyChanged;
                }
            }

            #endregion

        }

        #endregion
    }
}
