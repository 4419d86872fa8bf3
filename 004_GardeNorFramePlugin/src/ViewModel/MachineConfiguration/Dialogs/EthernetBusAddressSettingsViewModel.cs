/*
 * Builds the editable address settings for devices on an Ethernet network bus. For each connected
 * device, it gathers parameter view-models from the device itself and from the connection port it
 * sits under, and relays every Value change as a ParameterValue notification. It can also copy the
 * bus's non-address parameters into each connected device through the CoDeSys service, and it
 * reports whether a device is excluded from the consistency check. The constructor may append the
 * bus itself to the collection passed in, so that collection is shared with the caller and
 * changed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Domain.Configuration;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration.Dialogs {
  public class EthernetBusAddressSettingsViewModel {
    private readonly ICoDeSysService coDeSysService;
    /// <summary>
    /// This is the same collection instance the caller passed, not a copy, so additions made here
    /// and by the caller are visible to both.
    /// </summary>
    private readonly ICollection<IBusDeviceModel> connectedBusObjects;
    private readonly IMachineConfigurationModel machineConfigurationModel;
    private readonly INetworkBus networkBus;

    public EthernetBusAddressSettingsViewModel(INetworkBus networkBus, ICollection<IBusDeviceModel> connectedBusObjects, IMachineConfigurationModel machineConfigurationModel) {
      this.networkBus = networkBus;
      this.connectedBusObjects = connectedBusObjects;
      this.machineConfigurationModel = machineConfigurationModel;

      // Read once at construction, so the machine model must already hold a project model.
      coDeSysService = machineConfigurationModel.GetProjectModel.CoDeSysService;

      // A Modbus Ethernet master is put into its own connected list.
      // CopyAllParametersButAddressToConnectedObjects later skips it by reference.
      if(networkBus.DeviceType == Domain.EnumerationsAndConstants.DeviceTypes.Modbus_Master_Ethernet)
        connectedBusObjects.Add(networkBus);
    }

    public INetworkBus NetworkBus {
      get { return networkBus; }
    }

    public ICollection<IBusDeviceModel> ConnectedBusObjects {
      get { return connectedBusObjects; }
    }

    /// <summary>
    /// Returns the device's own AddressParameter first, if it is a parameter element, followed by
    /// the port-side entries from EthernetParametersOfBusDevice. The address entry is built with
    /// both flags false, unlike every port-side entry.
    /// </summary>
    public ICollection<ParameterElementViewModel> ParameterElementsOfBusDevice(IBusDeviceModel busDeviceModel) {
      ICollection<ParameterElementViewModel> parameterData = new List<ParameterElementViewModel>();

      IParameterValueObject parameterValueObject = busDeviceModel.AddressParameter;
      ICollection<ParameterElementViewModel> ethernetParameter = EthernetParametersOfBusDevice(busDeviceModel);

      if (parameterValueObject != null && parameterValueObject is IParameterElement) {
        ParameterElementViewModel parameterDataElementViewModel = new ParameterElementViewModel(busDeviceModel, parameterValueObject as IParameterElement, coDeSysService, false, false);
        // Each view-model built in this class is subscribed to the same handler, so each call to
        // this method adds fresh subscriptions.
        parameterDataElementViewModel.PropertyChanged += parameterDataElementViewModel_PropertyChanged;
        parameterData.Add(parameterDataElementViewModel);
      }

      foreach (ParameterElementViewModel parameter in ethernetParameter) {
        parameterData.Add(parameter);
      }

      return parameterData;
    }

    private void parameterDataElementViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e) {
      // Only Value changes are relayed; changes to any other property of a parameter are ignored.
      if (e.PropertyName.Equals("Value")) {
        // Notify changed value of addresssetting back to addressEditor
        NotifyPropertyChanged("ParameterValue");
      }
    }

    /// <summary>
    /// Returns up to three view-models, in this order: node ID from the port, then the IP address,
    /// then the gateway from the port. Each one is left out when its parameter is not found.
    /// </summary>
    public ICollection<ParameterElementViewModel> EthernetParametersOfBusDevice(IBusDeviceModel busDeviceModel) {
      ICollection<ParameterElementViewModel> parameterData = new List<ParameterElementViewModel>();

      // The port is used without a null check, so the device must be a child of this bus's base
      // device connector.
      IConnectionPort connectionPort = machineConfigurationModel.GetBaseDeviceConnectorBusDeviceIsChildOf(busDeviceModel, networkBus);
      // FirstOrDefault yields null when no parameter has the ID; when IDs repeat, only the first
      // match is used.
      IParameterElement nodeIDParameter = connectionPort.ParameterCollection.Where(param => param.ID == Domain.EnumerationsAndConstants.ParameterIDs.Node_ID).FirstOrDefault();

      if (nodeIDParameter != null) {
        ParameterElementViewModel parameterDataElementViewModel;

        parameterDataElementViewModel = new ParameterElementViewModel(busDeviceModel, nodeIDParameter, coDeSysService, true, true) {
          ConnectionPortWithThisParameter = connectionPort
        };
        parameterDataElementViewModel.PropertyChanged += parameterDataElementViewModel_PropertyChanged;
        parameterData.Add(parameterDataElementViewModel);
      }

      IParameterElement ethernetIPAddress;
      // A Modbus TCP slave takes its IP from its own address parameters (the slave IP held at the
      // master), and that entry gets no ConnectionPortWithThisParameter. Every other device type
      // reads the Ethernet IP from the port.
      if (busDeviceModel.DeviceType == Domain.EnumerationsAndConstants.DeviceTypes.Modbus_TCP_Slave_For_Master) {
        ethernetIPAddress = busDeviceModel.AddressParameters.Where(param => param.ID == Domain.EnumerationsAndConstants.ParameterIDs.Modbus_TCP_Slave_At_Master_Slave_IP_Address).FirstOrDefault();
        if (ethernetIPAddress != null) {
          ParameterElementViewModel parameterDataElementViewModel = new ParameterElementViewModel(busDeviceModel, ethernetIPAddress, coDeSysService, false, true);
          parameterDataElementViewModel.PropertyChanged += parameterDataElementViewModel_PropertyChanged;
          parameterData.Add(parameterDataElementViewModel);
        }
      } else {
        
        ethernetIPAddress = connectionPort.ParameterCollection.Where(param => param.ID == Domain.EnumerationsAndConstants.ParameterIDs.Ethernet_IP_Address).FirstOrDefault();
        if (ethernetIPAddress != null) {
          ParameterElementViewModel ethernetIPDataElementViewModel = new ParameterElementViewModel(busDeviceModel, ethernetIPAddress, coDeSysService, true, true) {
            ConnectionPortWithThisParameter = connectionPort
          };
          ethernetIPDataElementViewModel.PropertyChanged += parameterDataElementViewModel_PropertyChanged;
          parameterData.Add(ethernetIPDataElementViewModel);
        }
      }
      
      // The gateway always comes from the port, whichever branch supplied the IP address.
      IParameterElement ethernetGatewayAddress = connectionPort.ParameterCollection.Where(param => param.ID == Domain.EnumerationsAndConstants.ParameterIDs.Ethernet_Gateway_Address).FirstOrDefault();
      if (ethernetGatewayAddress != null) {
        ParameterElementViewModel ethernetGatewayDataElementViewModel = new ParameterElementViewModel(busDeviceModel, ethernetGatewayAddress, coDeSysService, true, true);
        ethernetGatewayDataElementViewModel.ConnectionPortWithThisParameter = connectionPort;
        ethernetGatewayDataElementViewModel.PropertyChanged += parameterDataElementViewModel_PropertyChanged;
        parameterData.Add(ethernetGatewayDataElementViewModel);
      }

      return parameterData;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raised here as ParameterValue for any listener on this view-model.
    /// </summary>
    protected void NotifyPropertyChanged(String info) {
      if (PropertyChanged != null) {
        PropertyChanged(this, new PropertyChangedEventArgs(info));
      }
    }


    /// <summary>
    /// First collects values from the bus's address parameters, then writes each collected value
    /// into every connected device except the bus. A parameter with sub-elements contributes every
    /// sub-element except the one identified as "Address", and a parameter without sub-elements
    /// contributes itself. For example, a parameter with three sub-elements, one of them Address,
    /// contributes two values.
    /// </summary>
    public void CopyAllParametersButAddressToConnectedObjects() {
      ICollection<IParameterValueObject> parameterValues = new Collection<IParameterValueObject>();
      ICollection<IParameterElement> parammeters = NetworkBus.AddressParameters;
      foreach (IParameterElement parameter in parammeters) {
        if (parameter.SubElements.Count > 0) {
          foreach (IParameterDataElement subelement in parameter.SubElements) {
            // The identifier match is exact and case-sensitive.
            if (!subelement.Identifier.Equals("Address")) {
              parameterValues.Add(subelement);
            }
          }
        }
        else {
          parameterValues.Add(parameter);
        }
      }

      foreach (IBusDeviceModel busDevice in connectedBusObjects) {
        // Skip networkbus
        if (busDevice == NetworkBus) {
          continue;
        }

        foreach (IParameterValueObject parameterValue in parameterValues) {
          // A failed write shows an error and continues with the next value and device. One
          // failure can therefore produce several messages and leave devices partly updated.
          try {
            coDeSysService.SetParameterValueObjectInDevice(busDevice, parameterValue, parameterValue.Value);
          }
          catch (Exception ex) {
            UserMessage.PromptError(ex.Message);
          }
        }
      }
    }

    public bool ConsistencyCheckOfBusDeviceDisabled(IBusDeviceModel busDeviceModel) {
      // True only when the device's ObjectGuid is in the bus's no-consistency-check list.
      if (networkBus.ConnectedObjectsNoConsistencyCheck.Contains(busDeviceModel.ObjectGuid))
        return true;
      return false;
    }
  }
}
