using System;
using System.ComponentModel;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.Configuration;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration.Dialogs
{
    /// <summary>
    /// Editable view of one parameter of a bus device in the address dialogs. A new value is
    /// written through the CoDeSys service, into the connector that holds the parameter when it is
    /// a connector parameter, else into the device.
    /// </summary>
    public class ParameterElementViewModel : INotifyPropertyChanged, IParameterValueObject2
    {
        private readonly ICoDeSysService coDeSysService;
        private readonly IDeviceModel deviceModel;
        private readonly bool isConnectorParameter;
        private IParameterValueObject parameterElement;

        public ParameterElementViewModel(IDeviceModel deviceModel, IParameterValueObject parameterElement,
            ICoDeSysService coDeSysService, bool isConnectorParameter, bool isEthernetParameter)
        {
            this.deviceModel = deviceModel;
            this.parameterElement = parameterElement;
            this.coDeSysService = coDeSysService;
            this.isConnectorParameter = isConnectorParameter;
            IsEthernetParameter = isEthernetParameter;
        }

        /// <summary>
        /// The connector that holds the parameter, for parameters that belong to a connector.
        /// </summary>
        public IConnectionPort ConnectionPortWithThisParameter { get; set; }

        public bool IsEthernetParameter { get; private set; }

        public IDeviceModel DeviceModel
        {
            get { return deviceModel; }
        }

        public string Name => parameterElement.Name;

        public string MaxValue => parameterElement.MaxValue;

        public string MinValue => parameterElement.MinValue;

        public string Identifier => parameterElement.Identifier;

        public string ConnectorInterfaceNameThisParameterBelongsTo
            => parameterElement.ConnectorInterfaceNameThisParameterBelongsTo;

        public global::_3S.CoDeSys.DeviceObject.IDataElement CoDeSysElement
            => parameterElement.CoDeSysElement;

        public string Value
        {
            get { return parameterElement == null ? null : parameterElement.Value; }
            set
            {
                // As in ParameterDataElementViewModel: a refused value is shown to the user and
                // the change is not announced.
                try
                {
                    if (isConnectorParameter && ConnectionPortWithThisParameter != null)
                    {
                        coDeSysService.SetParameterValueObjectInConnector(ConnectionPortWithThisParameter, parameterElement, value);
                    }
                    else
                    {
                        coDeSysService.SetParameterValueObjectInDevice(deviceModel, parameterElement, value);
                    }
                    NotifyPropertyChanged("Value");
                }
                catch (Exception ex)
                {
                    UserMessage.PromptError(ex.Message);
                }
            }
        }

        /// <summary>
        /// Points the view at the parameter as the device holds it now, e.g. after the device set
        /// a preset address.
        /// </summary>
        public void UpdateParameterElement(IParameterValueObject parameterElement)
        {
            if (parameterElement == null || ReferenceEquals(parameterElement, this.parameterElement))
            {
                return;
            }
            this.parameterElement = parameterElement;
            NotifyPropertyChanged("Value");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }
    }
}
