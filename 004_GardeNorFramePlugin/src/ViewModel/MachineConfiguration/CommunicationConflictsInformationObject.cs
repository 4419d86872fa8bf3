using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Localisation;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    /// <summary>
    /// Describes all conflicts which currently take place between bus devices. It encapsulates all logic
    /// regarding adding, appending or removing conflicts from this management object.
    /// </summary>
    public class CommunicationConflictsInformationObject : INotifyPropertyChanged, IConflictsInformationObject
    {
        #region Fields

        private IProjectModel _projectModel;

        private readonly Dictionary<IParameterValueObject, ICollection<IBusDeviceModel>> addressConflictsDictionary =
               new Dictionary<IParameterValueObject, ICollection<IBusDeviceModel>>();

        private readonly ICollection<IBusDeviceModel> busDevicesWithConfilctsList = new List<IBusDeviceModel>();

        private readonly ConnectionPortObjectEqualityComparer connectionPortComparer = new ConnectionPortObjectEqualityComparer();
        private readonly ICollection<string> genericConflictMessagesList = new List<string>();
        private readonly ParameterValueObjectEqualityComparer parameterEqualComparer = new ParameterValueObjectEqualityComparer();

        private readonly Dictionary<IConnectionPort, ICollection<IParameterValueObject>> physicalConflictsDictionary =
               new Dictionary<IConnectionPort, ICollection<IParameterValueObject>>();

        #endregion Fields

        #region Constructors
        public CommunicationConflictsInformationObject(IProjectModel projectModel)
        {
            _projectModel = projectModel;
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Provides a read-only collection of bus devices which caused any conflict. The collection is a least for all
        /// bus devices which caused a conflict as some generic violations and some address based colclicts can be
        /// indicated as the same device. Those violations will only be mentioned once as this collection is only a
        /// snapshot, although internal data may be the same object.
        /// </summary>
        public ICollection<IBusDeviceModel> BusDevicesWithConflicts
        {
            get
            {
                var busDevices = new List<IBusDeviceModel>();
                foreach (ICollection<IBusDeviceModel> deviceCollection in addressConflictsDictionary.Values)
                {
                    foreach (IBusDeviceModel busDevice in deviceCollection)
                    {
                        IBusDeviceModel currentBusDevice = busDevice;
                        if (!busDevices.Contains(currentBusDevice))
                        {
                            busDevices.Add(currentBusDevice);
                        }
                    }
                }
                foreach (IBusDeviceModel busDevice in busDevicesWithConfilctsList)
                {
                    IBusDeviceModel currentBusDevice = busDevice;
                    if (!busDevices.Contains(currentBusDevice))
                    {
                        busDevices.Add(currentBusDevice);
                    }
                }
                return busDevices;
            }
        }
        #endregion // Properties

        #region Methods

        /// <summary>
        /// Adds a bus device with a custom, generic conflict message. This conflict is abstract and not addressing any
        /// physical or logical (address) based violation, that's why a bus device and a message need to be provided.
        /// </summary>
        /// <param name="deviceModel">Model of the bus device for which the description should be added</param>
        /// <param name="message">
        /// Conflict description which will be added to the bus device for the violation on the network. Should be
        /// already localized.
        /// </param>
        public void AddConflictMessage(IBusDeviceModel deviceModel, string message)
        {
            var formattedMsg = string.Format(new Loc("Configuration:Generic_Conflict_Msg").Text, deviceModel.CustomName, message);
            busDevicesWithConfilctsList.Add(deviceModel);
            genericConflictMessagesList.Add(formattedMsg);
        }

        /// <summary>
        /// Adds a custom, generic conflict message. This conflict is abstract and not addressing any physical or logical
        /// (address) based violation but some more general information.
        /// </summary>
        /// <param name="message">
        /// Conflict description which will be added to the bus device for the violation on the network. Should be
        /// already localized.
        /// </param>
        public void AddConflictMessage(string message)
        {
            this.genericConflictMessagesList.Add(message);
        }

        /// <summary>
        /// Adds a specific bus device which is subject to required configurated on the next compile cycle. E.g. if a bus
        /// device property may only be configured by the user, the device has to be tracked as is as well has to be shown
        /// up in the configuration as conflicting as the below mentioned function <see
        /// cref="AddConflictMessage(IBusDeviceModel,string)"/>.
        /// </summary>
        /// <param name="deviceModel">Conflicting bus device to be added</param>
        public void AddConflictingDevice(IBusDeviceModel deviceModel)
        {
            if (!busDevicesWithConfilctsList.Contains(deviceModel))
                busDevicesWithConfilctsList.Add(deviceModel);
        }

        /// <summary>
        /// Provides all conflicts as a localized, read only collection of messages.
        /// </summary>
        public ICollection<string> ConflictDetailsMessages
        {
            get
            {
                return GetConflictDetailsMessages();
            }
        }

        public void AddConflict(object conflictingObject, IParameterValueObject conflictingParameter)
        {
            if (conflictingObject is IBusDeviceModel)
            {
                AddAddressConflict((IBusDeviceModel)conflictingObject, conflictingParameter);
            }
            else if (conflictingObject is IConnectionPort)
            {
                AddPhysicalConflict((IConnectionPort)conflictingObject, conflictingParameter);
            }
        }

        public IConflictsInformationObject MergeCommunicationConflicstObjects(
            IConflictsInformationObject conflictsInformationObjectToMergeThisConflictsTo)
        {
            foreach (IParameterValueObject parameter in this.addressConflictsDictionary.Keys)
            {
                var busDevicesConflictedOnThisAddress = addressConflictsDictionary[parameter];
                foreach (IBusDeviceModel busDevice in busDevicesConflictedOnThisAddress)
                {
                    conflictsInformationObjectToMergeThisConflictsTo.AddConflict(busDevice, parameter);
                }
            }

            foreach (string conflictMessage in this.genericConflictMessagesList)
            {
                conflictsInformationObjectToMergeThisConflictsTo.AddConflictMessage(conflictMessage);
            }

            foreach (IBusDeviceModel conflictingDevice in this.busDevicesWithConfilctsList)
            {
                conflictsInformationObjectToMergeThisConflictsTo.AddConflictingDevice(conflictingDevice);
            }

            foreach (IConnectionPort connectionPort in this.physicalConflictsDictionary.Keys)
            {
                var parameterConflictsOnPort = physicalConflictsDictionary[connectionPort];
                foreach (IParameterValueObject parameter in parameterConflictsOnPort)
                {
                    conflictsInformationObjectToMergeThisConflictsTo.AddConflict(connectionPort, parameter);
                }
            }

            return conflictsInformationObjectToMergeThisConflictsTo;
        }



        /// <summary>
        /// Adds address based conflicts to the specified bus device by its model and the addressed parameter objects. A
        /// specified bus device may be added more than once through functions of this or derived classes.
        /// </summary>
        /// <param name="busDeviceModel">Model of the bus device which is the root of this conflict</param>
        /// <param name="parameterValueObject">Address parameter which caused the conflict over the network</param>
        private void AddAddressConflict(IBusDeviceModel busDeviceModel, IParameterValueObject parameterValueObject)
        {
            // check if there is already an entry for this address conflict, if so, then just add the device to its
            // conflicting devices collection
            if (addressConflictsDictionary.Keys.Contains(parameterValueObject, parameterEqualComparer))
            {
                // get collection of conflicting devices of the conflicting parameter
                var parameterKey = addressConflictsDictionary.Keys.First(param => parameterEqualComparer.Equals(param, parameterValueObject));
                ICollection<IBusDeviceModel> conflictingBusDeviceModels = addressConflictsDictionary[parameterKey];
                if (!conflictingBusDeviceModels.Contains(busDeviceModel))
                {
                    conflictingBusDeviceModels.Add(busDeviceModel);
                }
            }
            else
            {
                addressConflictsDictionary.Add(parameterValueObject, new List<IBusDeviceModel>
                                                                                    {
                                                                                        busDeviceModel
                                                                                    }); // first conflict on this address, so add to 'database' right away
            }
            this.NotifyPropertyChanged("ConflictDetailsMessages");
        }

        /// <summary>
        /// Adds a conflict on a physcial connection port, which will be handled differently from normal address
        /// conflicts in the bus.
        /// </summary>
        /// <param name="connectionPort">Connection port of a master device (e.g. CANopen Master) which has a conflict</param>
        /// <param name="conflictingParameter">Parameter which caused the conflict. May contain multiple addresses.</param>
        private void AddPhysicalConflict(IConnectionPort connectionPort, IParameterValueObject conflictingParameter)
        {
            if (physicalConflictsDictionary.Keys.Contains(connectionPort, connectionPortComparer))
            {
                var portKey = physicalConflictsDictionary.Keys.First(port => connectionPortComparer.Equals(port, connectionPort));
                var parameterConflictsCollection = (physicalConflictsDictionary[portKey]);
                if (!parameterConflictsCollection.Contains(conflictingParameter, parameterEqualComparer))
                {
                    parameterConflictsCollection.Add(conflictingParameter);
                }
            }
            else
            {
                physicalConflictsDictionary.Add(connectionPort,
                                                                    new List<IParameterValueObject>
                                                                    {
                                                                        conflictingParameter
                                                                    });
            }
            this.NotifyPropertyChanged("ConflictDetailsMessages");
        }

        /// <summary>
        /// Generates a list of all conflicts meeting the following name scheme: "Conflict occured at X. Caused by Y."
        /// where "X" is the conflicted resource (address, type, operation mode...) as localized string and "Y" a list of
        /// device names the conflicted address was shared with on the base communication network.
        /// </summary>
        /// <returns>
        /// ICollection with all healthchecks encoded as localized string. The collection is typed as system wide
        /// ICollection, meaning that any modification on the collection does not affect anything aside of that
        /// collection - modifying the returned collection won't affect this object, so it is a snapshot. Although
        /// modifying collection contens will not have an effect, modifing the bus devices themselves within this
        /// collection will have - since collections hold references only (this is no COW concept).
        /// </returns>
        private ICollection<string> GetConflictDetailsMessages()
        {
            List<string> conflictMessages = new List<string>();
            // add address based conflicts
            foreach (IParameterValueObject conflictingParameter in addressConflictsDictionary.Keys)
            {
                var conflictingBusDevices = addressConflictsDictionary[conflictingParameter];
                var conflictingParameterMessage = string.Format(new Loc("Configuration:Bus_AddressParameter_Conflict_Msg").Text,
                                                                                                conflictingParameter.Name, conflictingParameter.Value);
                string fullConflictMessage = null;
                if (_projectModel != null)
                {
                    fullConflictMessage = conflictingParameterMessage + " " +
                    NetworkBusInformationModel.BusObjectViewModel.GetNameAtRootName(conflictingBusDevices.First(), _projectModel);
                }
                else
                {
                    fullConflictMessage = conflictingParameterMessage + " " + conflictingBusDevices.First().CustomName;
                }

                if (conflictingBusDevices.Count > 1)
                {
                    foreach (IBusDeviceModel conflictingBusDevice in conflictingBusDevices.Skip(1))
                    {
                        if (_projectModel != null)
                        {
                            fullConflictMessage = fullConflictMessage + " , " +
                                NetworkBusInformationModel.BusObjectViewModel.GetNameAtRootName(conflictingBusDevice, _projectModel);
                        }
                        else
                        {
                            fullConflictMessage = fullConflictMessage + " , " + conflictingBusDevice.CustomName;
                        }
                    }
                }

                conflictMessages.Add(fullConflictMessage);
            }

            // add generic conflict messages
            foreach (string conflictMessage in this.genericConflictMessagesList)
            {
                string fullConflictMessage = conflictMessage;
                conflictMessages.Add(fullConflictMessage);
            }

            // add physical port based conflicts
            if (physicalConflictsDictionary.Count > 0)
            {
                conflictMessages.Add(new Loc("Configuration:ConnectionPort_General_Conflict_Msg").Text);
            }

            foreach (IConnectionPort connectionPort in physicalConflictsDictionary.Keys)
            {
                var parameterConflicts = physicalConflictsDictionary[connectionPort];
                foreach (IParameterValueObject parameter in parameterConflicts)
                {
                    var conflictingParameterMessage = string.Format(
                        new Loc("Configuration:ConnectionPort_PhysicalParameter_Conflict_Msg").Text, connectionPort.Name,
                        parameter.Name, parameter.Value);
                    conflictMessages.Add(conflictingParameterMessage);
                }
            }
            return conflictMessages;
        }
        #endregion //Methods

        #region INotifyPropertyChanged interface

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion //INotifyPropertyChanged interface

        #region ConnectionPortObjectEqualityComparer
        public class ConnectionPortObjectEqualityComparer : IEqualityComparer<IConnectionPort>
        {
            #region IEqualityComparer<IConnectionPort> Members

            public bool Equals(IConnectionPort x, IConnectionPort y)
            {
                if (x.ConnectorGuid == y.ConnectorGuid
                    && x.DeviceGuidItBelongsTo == y.DeviceGuidItBelongsTo
                    && x.InterfaceName == y.InterfaceName
                    && x.RootDeviceGuid == y.RootDeviceGuid)
                {
                    return true;
                }
                return false;
            }

            public int GetHashCode(IConnectionPort obj)
            {
                return obj.GetHashCode();
            }

            #endregion
        }
        #endregion

        #region ParameterValueObjectEqualityComparer
        public class ParameterValueObjectEqualityComparer : IEqualityComparer<IParameterValueObject>
        {
            /// <summary>
            /// String constant representing the IPAddress parameter.
            /// </summary>
            private const string IPADDRESS_PARAMETER_NAME = "IPAddress";

            #region IEqualityComparer<IParameterValueObject> Members

            public bool Equals(IParameterValueObject x, IParameterValueObject y)
            {
                if (x.Value == y.Value
                    && x.Name == y.Name
                    && x.Identifier == y.Identifier
                    && x.MaxValue == y.MaxValue
                    && x.MinValue == y.MinValue)
                {
                    return true;
                }
                // The constant TCP/IP io scanner parameter value is a string type, and will cause InvalidCastException exception.
                // This requires a more generic approach to compare EqualTo values, for now is enough for the constant IPAddress parameter.
                else if (x.Name.Equals(IPADDRESS_PARAMETER_NAME) && y.Name.Equals(IPADDRESS_PARAMETER_NAME))
                {
                    return true;
                }

                return false;
            }

            public int GetHashCode(IParameterValueObject obj)
            {
                return obj.GetHashCode();
            }

            #endregion
        }

        #endregion
    }
}
