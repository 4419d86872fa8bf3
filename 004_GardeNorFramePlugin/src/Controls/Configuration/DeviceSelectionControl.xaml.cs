/*
 * A device picker whose data context is a DevicesSelectionModel; pressing a device panel,
 * selecting a list entry or focusing a tree-node item raises InformationModelSelectionChanged with
 * a new DeviceInformationModel. The search button, the Enter key in the search box, two checkboxes
 * and a wildcard combo box pass their values to the model's Find, DisplayAllDeviceVersions,
 * DisplayAllVendors and WildcardSupport. Dragging works in two steps. The press handler sets
 * isReadyToDrag and records the press position, and the move handler reads both to decide when to
 * start a drag of the device. The flag is cleared after each drag or when the left button is
 * released.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GardeNor.Frame.Plugin.Controls.Common;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.ViewModel;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.Controls.Configuration
{
    public partial class DeviceSelectionControl : UserControl
    {
        /// <summary>
        /// Subscribers receive this control as sender and an InformationEventArgs whose
        /// InformationModel wraps the device that was pressed, selected or focused.
        /// </summary>
        public event EventHandler<InformationEventArgs> InformationModelSelectionChanged;

        /// <summary>
        /// Set on a left-button press over a device panel and cleared after a drag or on release,
        /// so a drag can only begin from a press made on a panel.
        /// </summary>
        private bool isReadyToDrag;
        /// <summary>
        /// Position relative to this control, recorded only when the pressed panel resolves to a
        /// device; the move handler measures the drag distance from it.
        /// </summary>
        private Point mousePositionInMouseDown;

        public DeviceSelectionControl(DevicesSelectionModel deviceSelectionModel)
        {
            InitializeComponent();
            // The setter writes DataContext, so bindings and every handler below that reads
            // DataContext see this model.
            DeviceSelectionModel = deviceSelectionModel;
            Loaded += DeviceSelectionControl_Loaded;
        }

        private void DeviceSelectionControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Has no backing field and uses DataContext instead; the getter casts, so it throws if
        /// DataContext is set to an object of another type.
        /// </summary>
        public DevicesSelectionModel DeviceSelectionModel
        {
            get
            {
                return (DevicesSelectionModel) DataContext;
            }
            set
            {
                DataContext = value;
            }
        }

        private void CustomDevicePanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && isReadyToDrag)
            {
                Point mousePosition = Mouse.GetPosition(this);
                // A drag starts only after moving more than 4 units on either axis. For example, a
                // press at (10,10) followed by a move to (15,11) gives dx 5 and starts the drag,
                // while a move to (14,14) does not.
                if (Math.Abs(mousePositionInMouseDown.X - mousePosition.X) > 4 || Math.Abs(mousePositionInMouseDown.Y - mousePosition.Y) > 4)
                {
                    // create a data object that will contain the dragged information
                    DataObject dragData = new DataObject();

                    Panel panel = (Panel) sender;
                    if (panel.DataContext != null)
                    {
                        IDeviceInformation selectedDeviceInformation = null;
                        // The tree-node check runs first, and a context that also implements
                        // IDeviceInformation is then replaced by the context itself, because the
                        // second check overrides it.
                        if (panel.DataContext is IDeviceSelectionTreeNode)
                        {
                            selectedDeviceInformation = ((IDeviceSelectionTreeNode)panel.DataContext).MetaDevice;
                        }
                        if (panel.DataContext is IDeviceInformation)
                        {
                            selectedDeviceInformation = (IDeviceInformation)panel.DataContext;
                        }


                        if (selectedDeviceInformation != null)
                        {
                            if (selectedDeviceInformation != null)
                            {
                                // The data is keyed by the interface's full type name as a string,
                                // so a drop target must ask for that exact format to read the
                                // device.
                                dragData.SetData(typeof(IDeviceInformation).ToString(), selectedDeviceInformation);

                                try
                                {
                                    // start drag and drop operation
                                    DragDrop.DoDragDrop(this, dragData, DragDropEffects.Move);
                                }
                                finally
                                {
                                    // DoDragDrop blocks until the drop ends; clearing the flag in
                                    // finally ensures that a failed drag does not restart on the
                                    // next mouse move.
                                    isReadyToDrag = false;
                                }
                            }
                        }
                    }
                }
            }
            else if (e.LeftButton == MouseButtonState.Released)
            {
                // A press that ends without a drag resets the flag here.
                isReadyToDrag = false;
            }
        }

        protected virtual void OnDeviceModelSelectionChanged(InformationEventArgs e)
        {
            // The delegate is copied to a local, so a handler that unsubscribes between the null
            // check and the call cannot cause a null dereference.
            EventHandler<InformationEventArgs> informationModelSelectionChanged = InformationModelSelectionChanged;
            if (informationModelSelectionChanged != null)
                informationModelSelectionChanged(this, e);
        }

        private void CustomDevicePanel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Panel panel = (Panel) sender;
            // The flag is set before any device check, so a press on a panel without a device
            // still arms dragging, while mousePositionInMouseDown keeps its earlier value.
            isReadyToDrag = true;

            if (panel.DataContext != null)
            {
                IDeviceInformation selectedDeviceInformation = null;
                if (panel.DataContext is IDeviceSelectionTreeNode)
                {
                    selectedDeviceInformation = ((IDeviceSelectionTreeNode)panel.DataContext).MetaDevice;
                }
                if (panel.DataContext is IDeviceInformation)
                {
                    selectedDeviceInformation = (IDeviceInformation)panel.DataContext;
                }

                if (selectedDeviceInformation != null)
                {
                    InformationEventArgs informationEventArgs = new InformationEventArgs 
                    { InformationModel = new DeviceInformationModel(selectedDeviceInformation)};
                    OnDeviceModelSelectionChanged(informationEventArgs);
                    // The press position is recorded after subscribers have run, and only for
                    // panels that resolve to a device.
                    mousePositionInMouseDown = Mouse.GetPosition(this);
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            find();
        }

        private void find()
        {
            DeviceSelectionModel.Find(searchText.Text);
        }

        private void searchText_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the search box runs the same search as the button.
            if (e.Key.Equals(Key.Return)) find();
        }

        private void DevicesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = (ListBox) sender;
            object selectedItem = listBox.SelectedItem;
            if (selectedItem != null)
            {
                IDeviceInformation selectedDeviceInformation = null;
                if (selectedItem is IDeviceSelectionTreeNode)
                {
                    selectedDeviceInformation = ((IDeviceSelectionTreeNode) selectedItem).MetaDevice;
                }
                if (selectedItem is IDeviceInformation)
                {
                    selectedDeviceInformation = (IDeviceInformation) selectedItem;
                }

                if (selectedDeviceInformation != null)
                {
                    InformationEventArgs informationEventArgs = new InformationEventArgs
                                                                    {InformationModel = new DeviceInformationModel(selectedDeviceInformation)};
                    OnDeviceModelSelectionChanged(informationEventArgs);
                }
            }
        }

        private void DevicesListBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Clearing the selection whenever visibility changes means that picking the same
            // device again later still raises SelectionChanged and the information event.
            if (sender is ListBox)
            {
                (sender as ListBox).UnselectAll();
            }
        }

        private void DisplayAllVersionsCheckBox_CheckedOrUnchecked(object sender, RoutedEventArgs e)
        {
            CheckBox deviceCheckBox = (CheckBox) sender;
            // IsChecked is nullable; the indeterminate state (null) is ignored and leaves the
            // model flag unchanged.
            if (DataContext is DevicesSelectionModel && deviceCheckBox.IsChecked.HasValue)
            {
                ((DevicesSelectionModel) DataContext).DisplayAllDeviceVersions = deviceCheckBox.IsChecked.Value;
            }
        }

        private void DisplayAllVendorsCheckBox_CheckedOrUnchecked(object sender, RoutedEventArgs e)
        {
            CheckBox deviceCheckBox = (CheckBox)sender;
            if (DataContext is DevicesSelectionModel && deviceCheckBox.IsChecked.HasValue)
            {
                ((DevicesSelectionModel)DataContext).DisplayAllVendors = deviceCheckBox.IsChecked.Value;
            }
        }

        private void DevicesListBoxItem_GotFocus(object sender, RoutedEventArgs e)
        {
            ListBoxItem deviceItem = (ListBoxItem) sender;
            // Only tree-node contexts are handled here, unlike the other handlers, which also
            // accept an IDeviceInformation context directly.
            if (deviceItem.DataContext != null && (deviceItem.DataContext is IDeviceSelectionTreeNode))
            { 
                IDeviceInformation metaDevice = ((IDeviceSelectionTreeNode) deviceItem.DataContext).MetaDevice;
                if (metaDevice != null)
                {
                    InformationEventArgs informationEventArgs = new InformationEventArgs
                                                                    {InformationModel = new DeviceInformationModel(metaDevice)};
                    OnDeviceModelSelectionChanged(informationEventArgs);
                }
            }
        }

        private void WildcardsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox && (DataContext != null && DataContext is DevicesSelectionModel))
            {
                object selectedItem = (sender as ComboBox).SelectedItem;
                // Only ComboBoxItem entries whose Content is a string update the model; any other
                // item is ignored.
                if (selectedItem != null && selectedItem is ComboBoxItem)
                {
                    object content = (selectedItem as ComboBoxItem).Content;
                    if (content is string)
                    {
                        ((DevicesSelectionModel) DataContext).WildcardSupport = content as string;
                    }
                }
            }
            // The event is marked handled whether or not the model changed, which stops this
            // routed SelectionChanged from bubbling on to ancestor elements.
            e.Handled = true;
        }
    }
}
