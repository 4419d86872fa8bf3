/*
 * View model for a dialog that edits the address parameters of a network bus and the devices
 * connected to it. The constructor adds the bus to the caller's collection, so the bus is listed
 * with the devices. For each device, the first address parameter is wrapped in view models, one
 * per sub-element or one for the whole parameter. Any Value change in those view models is raised
 * as ParameterValue here. CopyAllParametersButAddressToConnectedObjects writes the bus's values,
 * except those named Address, to every other connected device through the service.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System;
using System.Linq;
using GardeNor.Frame.Plugin.CoDeSys;
using System.Windows.Forms;
using GardeNor.Frame.Plugin.Domain;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration.Dialogs
{
	public class ModbusAdressSettingsModel : INotifyPropertyChanged
	{
		private readonly INetworkBus networkBus;
		private readonly ICollection<IBusDeviceModel> connectedBusObjects;
		private readonly IMachineConfigurationModel machineConfigurationModel;
		private readonly ICoDeSysService coDeSysService;
		
		public ModbusAdressSettingsModel(INetworkBus networkBus, ICollection<IBusDeviceModel> connectedBusObjects, IMachineConfigurationModel machineConfigurationModel)
		{
			this.networkBus = networkBus;
			this.connectedBusObjects = connectedBusObjects;
			this.machineConfigurationModel = machineConfigurationModel;
			this.coDeSysService = machineConfigurationModel.GetProjectModel.CoDeSysService;
			
			// The caller's collection itself is changed, and later code tells the bus apart from
			// the devices by reference.
			connectedBusObjects.Add(networkBus);
		}
		
		public INetworkBus NetworkBus
		{
			get
			{
				return this.networkBus;
			}
		}

		public ICollection<IBusDeviceModel> ConnectedBusObjects
		{
			get
			{
				return this.connectedBusObjects;
			}
		}
		
		public ICollection<IParameterValueObject> ParameterDataElementsOfBusDevice(IBusDeviceModel busDeviceModel)
		{
			List<IParameterValueObject> parameterDataElements = new List<IParameterValueObject>();
			ICollection<IParameterElement> addressParameters = this.AddressParametersOfBusDevice(busDeviceModel);
			
			// AddressParametersOfBusDevice returns at most one element, so this runs when the
			// device has any address parameter, and otherwise the list stays empty.
			if (addressParameters.Count == 1)
			{
				IParameterElement addressParameter = addressParameters.First();
				
				// A parameter with sub-elements gives one view model per sub-element, and one
				// without them is wrapped whole.
				if (addressParameter.SubElements.Count > 0)
				{
					foreach(IParameterDataElement dataElement in addressParameter.SubElements)
					{
						ParameterDataElementViewModel element = new ParameterDataElementViewModel(busDeviceModel, addressParameter, dataElement, this.coDeSysService);
						element.PropertyChanged += new PropertyChangedEventHandler(this.parameterDataElementViewModel_PropertyChanged);
						parameterDataElements.Add(element);
					}
				}
				else 
				{
					ParameterElementViewModel element = new ParameterElementViewModel (busDeviceModel, addressParameter, this.coDeSysService, false, false);
					element.PropertyChanged += new PropertyChangedEventHandler(this.parameterDataElementViewModel_PropertyChanged);
					parameterDataElements.Add(element);
				}					
			}
			
			
			return parameterDataElements;
		}
		
		private void parameterDataElementViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// A Value change from any element of any device is reported as the same ParameterValue
			// change of this model.
			if (e.PropertyName.Equals("Value"))
			{
				NotifyPropertyChanged("ParameterValue");
			}
		}
		
		public ICollection<IParameterElement> AddressParametersOfBusDevice(IBusDeviceModel busDeviceModel)
		{
			List<IParameterElement> addressParameters = new List<IParameterElement>();
			
			ICollection<IParameterElement> parameters = busDeviceModel.AddressParameters;
			if (parameters != null && parameters.Count > 0)
			{
				// Only the first address parameter is taken, even when the device exposes several,
				// and null or empty gives an empty list.
				addressParameters.Add(parameters.First());
			}
			
			return addressParameters;
		}
		
		#region INotifyPropertyChanged
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected void NotifyPropertyChanged(String info)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}
		#endregion
		
		public bool ConsistencyCheckOfBusDeviceDisabled(IBusDeviceModel busDeviceModel)
		{
			// The result is true when the device's ObjectGuid is in the bus's list of objects
			// excluded from consistency checks.
			if(this.networkBus.ConnectedObjectsNoConsistencyCheck.Contains(busDeviceModel.ObjectGuid))
				return true;
			else
				return false;
		}
		
		public void CopyAllParametersButAddressToConnectedObjects()
		{	
			ICollection<IParameterValueObject> currentParameter = new Collection<IParameterValueObject>();
			
			ICollection<IParameterElement> networkParameter = this.NetworkBus.AddressParameters;
			foreach(IParameterElement parameterElement in networkParameter)
			{
				if(parameterElement.SubElements.Count > 0)
				{
					foreach(IParameterDataElement parameterDataElements in parameterElement.SubElements)
					{
						// Sub-elements named exactly "Address" are left out, and parameters
						// without sub-elements are added whole without any name check.
						if(!parameterDataElements.Identifier.Equals("Address"))
						{
							currentParameter.Add(parameterDataElements);
						}
					}
				}
				else
				{
					currentParameter.Add(parameterElement);
				}
			}
			
			
			
			foreach(IBusDeviceModel busObject in this.connectedBusObjects)
			{
				// The bus, which the constructor added to this collection, is skipped by reference
				// comparison.
				if(!(busObject == this.networkBus))
				{
					foreach(IParameterValueObject parameterValueObject in currentParameter)
					{
						try
						{
							this.coDeSysService.SetParameterValueObjectInDevice(busObject, parameterValueObject, parameterValueObject.Value);
						}
						catch (Exception ex)
						{
							// Each failed write shows its own error prompt, and the loops go on
							// with the remaining parameters and devices.
							UserMessage.PromptError(ex.Message);
						}
					}
				}
			}
		}
	}
}
