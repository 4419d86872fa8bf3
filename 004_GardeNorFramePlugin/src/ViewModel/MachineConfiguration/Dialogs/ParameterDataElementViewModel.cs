/*
 * Wraps one parameter data element so it can be bound. The read-only properties pass straight
 * through to the wrapped element. Writing Value sends the device model, the element and the new
 * value to the CoDeSys service, then raises PropertyChanged for Value. The getter always reads
 * back from the element rather than from a stored copy, so what a binding shows depends on what
 * the service call left in the element.
 */
using System;
using System.ComponentModel;
using GardeNor.Frame.Plugin.CoDeSys;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration.Dialogs
{
    public class ParameterDataElementViewModel : INotifyPropertyChanged, IParameterValueObject
    {
        private readonly ICoDeSysService coDeSysService;
        private readonly IDeviceModel deviceModel;
        private readonly IParameterDataElement parameterDataElement;
        private readonly IParameterElement parameterElement;

        public ParameterDataElementViewModel(IDeviceModel deviceModel, IParameterElement parameterElement,
            IParameterDataElement parameterDataElement, ICoDeSysService coDeSysService)
        {
            this.deviceModel = deviceModel;
            this.parameterElement = parameterElement;
            this.parameterDataElement = parameterDataElement;
            this.coDeSysService = coDeSysService;
        }

        /// <summary>
        /// Hands out the wrapped element itself, not this wrapper, typed as IParameterValueObject.
        /// </summary>
        public IParameterValueObject ParameterDataElement => parameterDataElement;

        public string Name => parameterDataElement.Name;

        public string MaxValue => parameterDataElement.MaxValue;

        public string MinValue => parameterDataElement.MinValue;

        public string Identifier => parameterDataElement.Identifier;

        public string ConnectorInterfaceNameThisParameterBelongsTo
            => parameterDataElement.ConnectorInterfaceNameThisParameterBelongsTo;

        public global::_3S.CoDeSys.DeviceObject.IDataElement CoDeSysElement
            => parameterDataElement.CoDeSysElement;

        public string Value
        {
            get { return parameterDataElement.Value; }
            set
            {
                // The setter keeps no local copy; the getter above reads the element, so a binding
                // sees the new value only as far as the service call changed the element.
                try
                {
                    coDeSysService.SetParameterValueObjectInDevice(deviceModel, parameterDataElement, value);
                    // Reached only when the service call returned without throwing, so a failed
                    // write raises no change notification.
                    NotifyPropertyChanged("Value");
                }
                catch (Exception ex)
                {
                    // The error is shown to the user and swallowed, so the setter itself never
                    // throws.
                    UserMessage.PromptError(ex.Message);
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string info)
        {
            // Checking for subscribers first keeps an unbound instance from throwing a
            // NullReferenceException.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }
    }
}
