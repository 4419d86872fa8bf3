using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration.Dialogs;

namespace GardeNor.Frame.Plugin.Controls.Common
{
    /// <summary>
    /// Lets the user pick a device to add below the context object: the devices of the catalogue
    /// and, where asked for, the devices that exist only in the machine layout. The pick is read
    /// from SelectedMetaDevice after the dialog closed with true.
    /// </summary>
    public partial class NewGUIAddObjectDialog : Window
    {
        /// <summary>
        /// What kind of object the dialog is opened to add.
        /// </summary>
        public enum ObjectType
        {
            Device,
            ConnectionManager,
            BusSlaveDevice
        }

        private readonly IList<IMetaDevice> catalogueDevices;
        private bool showNewGUISpecificDevices;

        public NewGUIAddObjectDialog(IDeviceCatalogue deviceCatalog, IMetaObject contextMetaObject, IUpdateDeviceVersion updateDeviceVersion,
            IChangeDevice changeDevice, string[] interfaceFilter, NewGUIAddObjectViewModel viewModel)
        {
            InitializeComponent();
            TypeOfObject = ObjectType.Device;
            catalogueDevices = new DeviceListWrapper().GetMetaDevices().OrderBy(device => device.OriginalDeviceName).ToList();
            CoDeSysDevicesListBox.ItemsSource = catalogueDevices;
            ShowNewGUISpecificDevices = false;
        }

        public NewGUIAddObjectDialog(IDeviceCatalogue deviceCatalog, IMetaObject contextMetaObject, IUpdateDeviceVersion updateDeviceVersion,
            IChangeDevice changeDevice, NewGUIAddObjectViewModel viewModel)
            : this(deviceCatalog, contextMetaObject, updateDeviceVersion, changeDevice, null, viewModel)
        {
        }

        public ObjectType TypeOfObject { get; set; }

        /// <summary>
        /// When set, the devices that exist only in the machine layout are offered too.
        /// </summary>
        public bool ShowNewGUISpecificDevices
        {
            get { return showNewGUISpecificDevices; }
            set
            {
                showNewGUISpecificDevices = value;
                CustomDevicesListBox.ItemsSource = value
                    ? new List<IMetaDevice> { new GenericNonCoDeSysExternalMetaDevice(), new EthernetBusManagerMetaDevice(), new ProfibusManagerMetaDevice() }
                    : new List<IMetaDevice>();
                Visibility visibility = value ? Visibility.Visible : Visibility.Collapsed;
                CustomDevicesHeadline.Visibility = visibility;
                CustomDevicesListBox.Visibility = visibility;
            }
        }

        /// <summary>
        /// True when the catalogue offers no device at all.
        /// </summary>
        public bool IsClassicTreeEmpty
        {
            get { return catalogueDevices.Count == 0; }
        }

        public IMetaDevice SelectedMetaDevice { get; private set; }

        private void DevicesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listBox = (ListBox)sender;
            if (listBox.SelectedItem == null)
            {
                return;
            }
            // One pick over both lists: selecting in one clears the other.
            ListBox other = listBox == CoDeSysDevicesListBox ? CustomDevicesListBox : CoDeSysDevicesListBox;
            other.SelectedItem = null;
            SelectedMetaDevice = listBox.SelectedItem as IMetaDevice;
            AddAndCloseButton.IsEnabled = SelectedMetaDevice != null;
        }

        private void DevicesListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (SelectedMetaDevice != null)
            {
                DialogResult = true;
            }
        }

        private void AddAndCloseButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
