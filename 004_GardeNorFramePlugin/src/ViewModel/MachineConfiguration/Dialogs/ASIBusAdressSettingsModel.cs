/*
 * Backs the ASI bus address dialog: it holds the bus, the list of devices shown with it (to which
 * the constructor adds the bus itself) and the machine model used for checking. Address parameters
 * are served one at a time through a single cached parameter view model. When its Value changes,
 * the value is pushed to the device's address parameter and DoConsistencyCheck runs, copying each
 * device's HasAddressConflict result onto the matching listed device by ObjectGuid. MachineModel
 * must be set before checks have any effect.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GardeNor.Frame.Plugin.CoDeSys;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration.Dialogs
{
    /// <summary>
    /// ViewModel for the ASI bus address settings dialog
    /// </summary>
    public class ASIBusAdressSettingsModel
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ASIBusAdressSettingsModel(INetworkBus networkBus, ICollection<IBusDeviceModel> connectedBusObjects, ICoDeSysService coDeSysService)
        {
            this.networkBus = networkBus;
            this.connectedBusObjects = connectedBusObjects;
            this.coDeSysService = coDeSysService;
            // The bus is added to the caller's collection itself, so the dialog lists it next to
            // its devices and conflict results for it can be applied.
            connectedBusObjects.Add(networkBus);
        }

        #region Fields and Properties

        private readonly INetworkBus networkBus;

        public INetworkBus NetworkBus
        {
            get { return networkBus; }
        }

        private readonly ICollection<IBusDeviceModel> connectedBusObjects;

        public ICollection<IBusDeviceModel> ConnectedBusObjects
        {
            get { return connectedBusObjects; }
        }

        private readonly ICoDeSysService coDeSysService;
        #endregion

        #region Field and property
        //variable to store machineModel
        private IMachineConfigurationModel machineModel;
        public IMachineConfigurationModel MachineModel
        {
            get { return machineModel; }
            set { machineModel = value; }
        }
        #endregion

        /// <summary>
        /// True when the bus lists the device's ObjectGuid among its connected objects that are
        /// excluded from consistency checking.
        /// </summary>
        public bool ConsistencyCheckOfBusDeviceDisabled(IBusDeviceModel busDeviceModel)
        {
            if (networkBus.ConnectedObjectsNoConsistencyCheck.Contains(busDeviceModel.ObjectGuid))
                return true;
            return false;
        }

        public void DoConsistencyCheck()
        {
            // With no machine model assigned the check does nothing and the conflict flags keep
            // their old values.
            if (machineModel != null)
            {
                Dictionary<IBusDeviceModel, IParameterValueObject> result =
                    machineModel.ConsistencyCheckBusAddressConfiguration(NetworkBus);

                ICollection<IBusDeviceModel> connectedBusObjectsSnapshot = ConnectedBusObjects;

                // Results are matched to listed devices by ObjectGuid, not by reference, so a
                // result object for the same device updates the listed one; results with no listed
                // device are ignored, and listed devices absent from the results keep their flags.
                foreach (IBusDeviceModel model in result.Keys)
                {
                    IBusDeviceModel model1 = model;
                    IBusDeviceModel device = connectedBusObjectsSnapshot.ToList().Find(dev => dev.ObjectGuid == model1.ObjectGuid);
                    if (device != null)
                    {
                        device.HasAddressConflict = model.HasAddressConflict;
                    }
                }
            }
        }

        /// <summary>
        /// Holds the one parameter view model handed out by GetAddressParameter, keeping it
        /// referenced, with its PropertyChanged subscribed, while the dialog uses it.
        /// </summary>
        private ParameterElementViewModel _strongRefDummy = null;

        public IParameterValueObject2 GetAddressParameter(IBusDeviceModel busDeviceModel)
        {
            IParameterValueObject2 result = _strongRefDummy;
            // The bus gets no parameter view model; null is returned for it.
            if (busDeviceModel is INetworkBus)
                return null;

            // Asking again for the same device returns the cached view model, while asking for
            // another device replaces it; e.g. calls for A, A, B yield one instance for both A
            // calls and a new one for B.
            if( _strongRefDummy == null || _strongRefDummy.DeviceModel != busDeviceModel )
            {
                _strongRefDummy = new ParameterElementViewModel(busDeviceModel, busDeviceModel.AddressParameter, coDeSysService, false, false);
                _strongRefDummy.PropertyChanged += ParameterElementViewModel_PropertyChanged;
                result = _strongRefDummy;
            }

            return result;
        }

        private void ParameterElementViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only Value changes matter; for them the consistency check runs even when the sender
            // is not an IParameterValueObject2.
            if (e.PropertyName.Equals("Value"))
            {
                if (sender is IParameterValueObject2)
                {
                    IParameterValueObject2 vmParameter = sender as IParameterValueObject2;

                    if (vmParameter.DeviceModel is IBusDeviceModel)
                    {
                        // update model elment (for example in case of preset address)
                        vmParameter.UpdateParameterElement((vmParameter.DeviceModel as IBusDeviceModel).AddressParameter);
                    }
                }

                // do value validation
                DoConsistencyCheck();
            }
        }
    }
}
