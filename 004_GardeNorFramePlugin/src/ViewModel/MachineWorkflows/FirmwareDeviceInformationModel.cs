using System.ComponentModel;
using GardeNor.Frame.Plugin.Domain.MachineWorkflows;

namespace GardeNor.Frame.Plugin.ViewModel.MachineWorkflows
{
    /// <summary>
    /// Model for the device identification of the firmware loader.
    /// </summary>
    class FirmwareDeviceInformationModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Only the constructor assigns this field, so the view model stays tied to a single device
        /// model.
        /// </summary>
        private IFirmwareLoaderIdentification deviceModel;

        /// <summary>
        /// Standard constructor.
        /// </summary>
        /// <param name="model"><see cref="IFirmwareLoaderIdentification"/></param>
        public FirmwareDeviceInformationModel(IFirmwareLoaderIdentification model)
        {
            // The model must not be null, because every property getter dereferences it without a
            // check.
            this.deviceModel = model;
        }

        /// <summary>
        /// Name of the device.
        /// </summary>
        public string Name
        {
            // Each getter reads the model on every call and caches nothing, so a binding always
            // sees the model's current value.
            get { return this.deviceModel.Name; }
        }

        /// <summary>
        /// Description for the device.
        /// </summary>
        public string Description
        {
            get { return this.deviceModel.Description; }
        }

        /// <summary>
        /// Link for the device.
        /// </summary>
        public string Link
        {
            get { return this.deviceModel.Link; }
        }

        /// <summary>
        /// Action for property changed event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Emit property changed event for propertyName.
        /// </summary>
        /// <param name="info">name of the property which changed.</param>
        private void NotifyPropertyChanged(string info)
        {
            // With no subscribers the event is null, so raising it is skipped instead of throwing.
            if (this.PropertyChanged != null) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
