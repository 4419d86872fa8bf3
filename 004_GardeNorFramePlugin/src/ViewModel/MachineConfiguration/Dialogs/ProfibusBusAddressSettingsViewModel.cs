/*
 * Backs a dialog for the stations on one Profibus network bus. It builds parameter view models for
 * each connected bus device, reads and converts baud-rate choices, and copies the bus's shared
 * parameter values to every connected device through the CoDeSys service. Whenever any parameter
 * view model reports a new Value, a single ParameterValue notification is raised, so the dialog
 * can refresh one binding. The bus, its connected devices and the machine configuration are fixed
 * at construction, and the per-object view models are built there once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.Configuration;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration.Dialogs
{
    public class ProfibusBusAddressSettingsViewModel
    {
        #region Fields

        private readonly ICoDeSysService coDeSysService;

        private readonly ICollection<IBusDeviceModel> connectedBusObjects;
        /// <summary>
        /// Filled once in the constructor from connectedBusObjects; objects added to that
        /// collection later do not appear here.
        /// </summary>
        private ICollection<NetworkBusInformationModel.BusObjectViewModel> viewModelsOfConnectedObjects;

        private readonly IMachineConfigurationModel machineConfigurationModel;

        private readonly INetworkBus networkBus;

        #endregion // Fields

        #region Constructors

        public ProfibusBusAddressSettingsViewModel(INetworkBus networkBus, ICollection<IBusDeviceModel> connectedBusObjects,
            IMachineConfigurationModel machineConfigurationModel)
        {
            this.networkBus = networkBus;
            this.connectedBusObjects = connectedBusObjects;
            this.machineConfigurationModel = machineConfigurationModel;

            // Runs after the three fields it reads are assigned. It does not use coDeSysService,
            // so that field can be set afterwards.
            viewModelsOfConnectedObjects = CreateViewModels();

            coDeSysService = machineConfigurationModel.GetProjectModel.CoDeSysService;
        }
        #endregion // Constructors

        #region Getters and Setters

        public INetworkBus NetworkBus
        {
            get { return networkBus; }
        }

        public ICollection<IBusDeviceModel> ConnectedBusObjects
        {
            get { return connectedBusObjects; }
        }

        public ICollection<NetworkBusInformationModel.BusObjectViewModel> ViewModelsOfConnectedObjects
        {
            get { return viewModelsOfConnectedObjects; }
        }
        /// <summary>
        /// Returns the device's own address parameter first, when it is a full parameter element,
        /// followed by the station-address and baud-rate parameters found on the connector the
        /// device hangs from. Each view model created here is wired to the ParameterValue
        /// notification.
        /// </summary>
        public ICollection<ParameterElementViewModel> ParameterElementsOfBusDevice(IBusDeviceModel busDeviceModel)
        {
            var busDeviceParameterViewModels = new List<ParameterElementViewModel>();

            IParameterValueObject addressParameter = busDeviceModel.AddressParameter;

            var profibusParameterViewModels =
                ProfibusParametersOfBusDevice(busDeviceModel);

            if (addressParameter != null && addressParameter is IParameterElement)
            {
                var viewModel = new ParameterElementViewModel(busDeviceModel, addressParameter as IParameterElement, coDeSysService, false, false);

                viewModel.PropertyChanged += parameterDataElementViewModel_PropertyChanged;
                

                busDeviceParameterViewModels.Add(viewModel);
            }

            foreach (var viewModel in profibusParameterViewModels)
            {
                busDeviceParameterViewModels.Add(viewModel);
            }

            return busDeviceParameterViewModels;
        }

        private void parameterDataElementViewModel_PropertyChanged(
            object sender, PropertyChangedEventArgs e)
        {
            // Only Value changes are forwarded, renamed as ParameterValue; other property changes
            // of the element view models are not passed on.
            if (e.PropertyName.Equals("Value"))
            {
                NotifyPropertyChanged("ParameterValue");
            }
        }

        

        /// <summary>
        /// Station address and baud rate are read from the parent connector's parameter collection,
        /// not from the device, and each view model records that connector in
        /// ConnectionPortWithThisParameter. A parameter missing from the connector is left out, so
        /// the result has zero, one or two entries.
        /// </summary>
        public ICollection<ParameterElementViewModel> ProfibusParametersOfBusDevice(IBusDeviceModel busDeviceModel)
        {
            var parameterElementViewModels = new List<ParameterElementViewModel>();

            //retrieves the base device connector of the busDeviceModel
            IConnectionPort connectorBusDeviceIsChildOf = machineConfigurationModel.GetBaseDeviceConnectorBusDeviceIsChildOf(busDeviceModel, networkBus);

            IParameterElement stationAdressParameter = connectorBusDeviceIsChildOf.ParameterCollection.Where(
                param => param.ID == Domain.EnumerationsAndConstants.ParameterIDs.Profibus_Station_Address).FirstOrDefault();

            if (stationAdressParameter != null)
            {
                var viewModel = new ParameterElementViewModel(busDeviceModel, stationAdressParameter, coDeSysService, true,
                                                              true)
                                    {
                                        ConnectionPortWithThisParameter = connectorBusDeviceIsChildOf
                                    };

                viewModel.PropertyChanged += parameterDataElementViewModel_PropertyChanged;

                parameterElementViewModels.Add(viewModel);
            }

            IParameterElement baudRateParameter = connectorBusDeviceIsChildOf.ParameterCollection.Where(
                param => param.ID == Domain.EnumerationsAndConstants.ParameterIDs.Profibus_Baud_Rate).FirstOrDefault();

            if (baudRateParameter != null)
            {
                var viewModel = new ParameterElementViewModel(busDeviceModel, baudRateParameter, coDeSysService, true, true)
                                    {
                                        ConnectionPortWithThisParameter = connectorBusDeviceIsChildOf
                                    };


                viewModel.PropertyChanged += parameterDataElementViewModel_PropertyChanged;

                parameterElementViewModels.Add(viewModel);
            }

            return parameterElementViewModels;
        }
        
        #endregion // Getters and Setters

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing while no handler is subscribed.
        /// </summary>
        protected void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion // INotifyPropertyChanged Members
        /// <summary>
        /// copies all the parameter values to all the connected objects except for the address.
        /// </summary>
        public void CopyAllParametersButAddressToConnectedObjects()
        {
            // Gathers leaf value objects: elements with sub elements contribute each sub element,
            // others are added directly.
            ICollection<IParameterValueObject> allCopiableParams =
                new System.Collections.ObjectModel.Collection<IParameterValueObject>();

            ICollection<IParameterElement> networkBusParameters = NetworkBus.AddressParameters;

            foreach (IParameterElement parameterElement in networkBusParameters)
            {
                if (parameterElement.SubElements.Count > 0)//if the parameters have subelements, they contain a value
                {
                    // The explicit element type in this foreach casts each sub-element, so a
                    // sub-element that is not an IParameterDataElement throws
                    // InvalidCastException.
                    foreach (IParameterDataElement parameterDataElement in parameterElement.SubElements)
                    {
                        // The address sub-element is device specific and is not copied.
                        if (parameterDataElement.Identifier.Equals("Address"))
                        {
                            continue;
                        }

                        allCopiableParams.Add(parameterDataElement);
                    }
                }
                else//otherwise, the parameter element contains the value directly
                {
                    allCopiableParams.Add(parameterElement);
                }
            }

            // Every gathered parameter is pushed to each connected object except the bus itself,
            // compared by reference. A failure is shown to the user and the loop moves on to the
            // next parameter and device, so one bad value does not stop the rest.
            foreach (IBusDeviceModel busDeviceModel in connectedBusObjects)
            {
                if (busDeviceModel != networkBus)
                {
                    foreach (IParameterValueObject aCopiableParameter in allCopiableParams)
                    {
                        try
                        {
                            coDeSysService.SetParameterValueObjectInDevice(busDeviceModel, aCopiableParameter,
                                                                          aCopiableParameter.Value);
                        }
                        catch (Exception e)
                        {
                            UserMessage.PromptError(e.Message);

                            
                        }
                        
                    }
                }
            }
        }

        /// <summary>
        /// checks whether the consistency check has been disabled by the user for the given bus object model
        /// </summary>
        /// <param name="busDeviceModel">the busObjectModel where the consistency check is checked</param>
        /// <returns><code>true</code> when the consistency check is disabled for the busDeviceModel, <code>false</code> otherwise</returns>
        public bool ConsistencyCheckOfBusDeviceDisabled(IBusDeviceModel busDeviceModel)
        {
            // Looks up the device's ObjectGuid in the bus's set of objects excluded from the
            // consistency check.
            if (networkBus.ConnectedObjectsNoConsistencyCheck.Contains(busDeviceModel.ObjectGuid))
                return true;
            
            return false;
        }

        public IParameterValueObject GetStationAddressParameter(IBusDeviceModel busDeviceModel)
        {
            return busDeviceModel.AddressParameter;
        }

        public IParameterValueObject GetBaudRateParameter(IBusDeviceModel busDeviceModel)
        {
            return busDeviceModel.BaudrateParameter;
        }

        /// <summary>
        /// Returns the display text of the device's current baud rate. It returns null when the
        /// device has no baud-rate parameter or that parameter is not an enumeration; an ASi slave,
        /// whose BaudrateParameter is always null, therefore gives null.
        /// </summary>
        public string GetSelectedBaudRateValue(IBusDeviceModel busDeviceModel)
        {
            IParameterValueObject parameterValueObject = GetBaudRateParameter(busDeviceModel);
            if (parameterValueObject != null && parameterValueObject is IParameterEnumValueObject)
            {
                var enumValueObject = parameterValueObject as IParameterEnumValueObject;
                if (enumValueObject != null)
                {
                    return enumValueObject.EnumValueToVisibleValue(enumValueObject.Value);
                }
            }

            return null;

        }

        /// <summary>
        /// Inverse of GetSelectedBaudRateValue: maps display text back to the stored enum value,
        /// with the same null cases.
        /// </summary>
        public string BaudRateValueToBaudRateEnumValue(IBusDeviceModel busDeviceModel, string baudRateValue)
        {
            IParameterValueObject parameterValueObject = GetBaudRateParameter(busDeviceModel);
            if (parameterValueObject != null && parameterValueObject is IParameterEnumValueObject)
            {
                var enumValueObject = parameterValueObject as IParameterEnumValueObject;
                if (enumValueObject != null)
                {
                    return enumValueObject.VisibleValueToEnumValue(baudRateValue);
                }
            }

            return null;
        }

        /// <summary>
        /// Replaces each entry of the list obtained from PossibleEnumValues, by index, with its
        /// display text and returns that list. It returns null under the same conditions as the
        /// other baud-rate helpers.
        /// </summary>
        public List<string> GetPossibleBaudRates(IBusDeviceModel busDeviceModel)
        {
            IParameterValueObject parameterValueObject = GetBaudRateParameter(busDeviceModel);

            if (parameterValueObject != null && parameterValueObject is IParameterEnumValueObject)
            {
                var enumValueObject = parameterValueObject as IParameterEnumValueObject;
                if (enumValueObject != null)
                {
                    var possibleBaudRates = enumValueObject.PossibleEnumValues;

                    for (int i = 0; i < possibleBaudRates.Count; i++)
                    {
                        possibleBaudRates[i] = enumValueObject.EnumValueToVisibleValue(possibleBaudRates[i]);
                    }
                    return possibleBaudRates;
                }    
            }

            return null;
        }
        /// <summary>
        /// Creates one BusObjectViewModel per connected object, each given the project model. The
        /// list is empty when there are no connected objects or no project model.
        /// </summary>
        private ICollection<NetworkBusInformationModel.BusObjectViewModel> CreateViewModels()
        {
            ICollection<NetworkBusInformationModel.BusObjectViewModel> viewModels =
                new List<NetworkBusInformationModel.BusObjectViewModel>();

            if (connectedBusObjects != null && machineConfigurationModel.GetProjectModel != null)
            {
                foreach (var busDeviceModel in connectedBusObjects)
                {
                    viewModels.Add(new NetworkBusInformationModel.BusObjectViewModel(busDeviceModel, machineConfigurationModel.GetProjectModel));
                }
            }
            return viewModels;
        }
    }
}
