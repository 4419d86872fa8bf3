/*
 * Picks the WPF data template for an information model item by its runtime type. The templates are
 * plain properties, set from markup or code. Any item of an unlisted type, including null, gets
 * EmptyInformationTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.ViewModel.MachineWorkflows;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.Controls.DataTemplateSelectors
{
    internal class InformationModelDataTemplateSelector : DataTemplateSelector
    {
        private DataTemplate deviceInformationModelTemplate;
        private DataTemplate connectionInformationModelTemplate;
        private DataTemplate emptyInformationTemplate;
        private DataTemplate networkBusTemplate;
        private DataTemplate firmwareTemplate;

        public DataTemplate DeviceInformationModelTemplate
        {
            get { return deviceInformationModelTemplate; }
            set { deviceInformationModelTemplate = value; }
        }

        public DataTemplate ConnectionInformationModelTemplate
        {
            get { return connectionInformationModelTemplate; }
            set { connectionInformationModelTemplate = value; }
        }

        public DataTemplate EmptyInformationTemplate
        {
            get { return emptyInformationTemplate; }
            set { emptyInformationTemplate = value; }
        }

        public DataTemplate NetworkBusInformationModelTemplate
        {
            get { return networkBusTemplate; }
            set { networkBusTemplate = value; }
        }

        public DataTemplate FirmwareDeviceInformationModelTemplate
        {
            get { return firmwareTemplate; }
            set { firmwareTemplate = value; }
        }

        /// <summary>
        /// The type tests run in the order written and the first match wins. An object of a class
        /// derived from more than one of these types therefore gets the earlier template; for
        /// example, NetworkBusInformationModel is checked before ConnectionInformationModel. A
        /// property that was never set returns null.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is DeviceInformationModel)
            {
                return DeviceInformationModelTemplate;
            }
            else if (item is NetworkBusInformationModel)
            {
                return NetworkBusInformationModelTemplate;
            }
            else if (item is ConnectionInformationModel)
            {
                return ConnectionInformationModelTemplate;
            }
            else if (item is FirmwareDeviceInformationModel)
            {
                return FirmwareDeviceInformationModelTemplate;
            }
            else
            {
                return EmptyInformationTemplate;
            }
        }
    }
}
