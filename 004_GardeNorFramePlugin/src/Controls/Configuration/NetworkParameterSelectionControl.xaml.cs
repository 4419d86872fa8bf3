/*
 * Shows the connection port of one connection model in a list and turns clicks in that view into
 * dialogs opened on the attached PLCParameterControl. Returning to the machine configuration saves
 * the editor values, copies the start port's parameters onto the end port once, and then switches
 * the view. PLCParameterControl must be assigned before any click handler or the switch-back runs,
 * because each of them calls it directly. SetConnectionModel must run before the copy can do
 * anything, since the copy is skipped while no model is set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using log4net;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.Controls.Configuration
{
    /// <summary>
    /// Interaction logic for NetworkParameterSelectionControl.xaml
    /// </summary>
    public partial class NetworkParameterSelectionControl : UserControl
    {
        private readonly IProjectService projectService;
        private PLCParameterControl plcParameterControl;
        private IConnectionModel connectionModel;

        public NetworkParameterSelectionControl(IProjectService projectService)
        {
            this.projectService = projectService;
            InitializeComponent();
        }

        public PLCParameterControl PLCParameterControl
        {
            get
            {
                return plcParameterControl;
            }
            set
            {
                // The handler is detached from the previous control first, so a replaced control
                // no longer calls back into this one.
                if (plcParameterControl != null)
                    plcParameterControl.SwitchingBackToConfiguration -= plcParameterControl_SwitchingBackToConfiguration;
                plcParameterControl = value;
                // The value must not be null.
                plcParameterControl.SwitchingBackToConfiguration += plcParameterControl_SwitchingBackToConfiguration;
                // The machine configuration image binds against the PLC control itself.
                MachineConfigurationImage.DataContext = plcParameterControl;
            }
        }

        private bool isParameterAlreadyCopiedToEndPort;
        public bool IsParameterAlreadyCopiedToEndPort
        {
            get { return isParameterAlreadyCopiedToEndPort; }
            set { isParameterAlreadyCopiedToEndPort = value; }
        }


        private void plcParameterControl_SwitchingBackToConfiguration(object sender, EventArgs e)
        {
            //NOT USED AT THE MOMENT
        }

        public void CopyNetworkParameterFromStartToEndDevice()
        {
            // The copy runs at most once while the flag stays true, and only callers of the public
            // setter can clear it again.
            if (!IsParameterAlreadyCopiedToEndPort)
            {
                // With no model set, nothing is copied and the flag stays false, so a later call
                // can still copy.
                if (connectionModel != null)
                {
                    connectionModel.EndConnectionPort.SetParametersFromPort(connectionModel.StartConnectionPort);
                    IsParameterAlreadyCopiedToEndPort = true;
                }
            }
        }

        public void SetConnectionModel(IConnectionModel connectionModel)
        {
            this.connectionModel = connectionModel;

            List<IConnectionPort> listviewConnectin = new List<IConnectionPort>();

            // The list always holds exactly one port: the end port when the start port's interface
            // name is "Virtual interface", otherwise the start port.
            if (connectionModel.StartConnectionPort.InterfaceName.Equals("Virtual interface"))
            {
                listviewConnectin.Add(connectionModel.EndConnectionPort);
            }
            else
            {
                listviewConnectin.Add(connectionModel.StartConnectionPort);
            }

            CommunicationListView.ItemsSource = listviewConnectin;
        }

        private void ShowConnectionSettingDialog(object selectedConnectionItem)
        {
            IConnectionPort port = selectedConnectionItem as IConnectionPort;
            plcParameterControl.ShowConnectionDialog(port);
        }

        // Show protocol settings editor of the device managing the port
        private void SerialConnectionProtocolSettingTextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // These text blocks carry their port in Tag rather than in DataContext.
            object senderDataContext = ((TextBlock)sender).Tag;
            if (senderDataContext != null)
            {
                IConnectionPort port = senderDataContext as IConnectionPort;
                // The primary project resolves which device manages the port, and no dialog opens
                // when it finds none.
                IDeviceModel selectedItem = projectService.PrimaryProject.GetPortManagerOfConnectionPort(port);
                if (selectedItem != null)
                {
                    ShowProtocolSettingDialog(selectedItem);
                }

            }
        }

        private void ShowProtocolSettingDialog(IDeviceModel selectedItem)
        {
            plcParameterControl.ShowDeviceEditorDialog(selectedItem);
        }

        private void CanBusConnectionPhysicalSettingTextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            object senderDataContext = ((TextBlock)sender).Tag;
            if (senderDataContext != null)
            {
                ShowConnectionSettingDialog(senderDataContext);
            }
        }

        /// <summary>
        /// Editor values are saved first, then the end port takes the start port's parameters, and
        /// only then does the view switch back.
        /// </summary>
        private void SwitchBackToMachineConfiguration()
        {
            plcParameterControl.SaveCurrentEditorValues();
            CopyNetworkParameterFromStartToEndDevice();
            plcParameterControl.SwitchToMachineConfiguration();
        }

        private void MachineConfigurationImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double-click switches back, and single clicks are ignored.
            if (e.ClickCount == 2)
            {
                SwitchBackToMachineConfiguration();
            }
        }

        private void GoBackToConfigurationButton_OnClick(object sender, RoutedEventArgs e)
        {
            SwitchBackToMachineConfiguration();
        }

        private void PhysicalPortSettingsRadioButton_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the text block handlers, the radio button supplies its port through
            // DataContext.
            object senderDataContext = ((RadioButton) sender).DataContext;
            if (senderDataContext != null)
            {
                ShowConnectionSettingDialog(senderDataContext);
            }
        }
    }
}
