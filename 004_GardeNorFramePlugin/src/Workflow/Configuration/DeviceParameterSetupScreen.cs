/*
 * Workflow step that shows the PLC parameter editor for one device model. SetDeviceModel,
 * SetConfigurationImage and the MainFrame setter must be called before Show, which reads all
 * three. Each Show builds a new PLCParameterControl, connects it to the single selection control
 * made in the constructor, and puts the two controls in the centre and left panels. Cleanup
 * disposes the editor from the latest Show, so it needs Show to have run first.
 */
using System;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Controls.Configuration;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.Workflow.Configuration
{
    public class DeviceParameterSetupScreen : IWorkflowItem, IWorflowItemCleanup
    {
        private readonly IDevicesService devicesService;
        private readonly IProjectService projectService;
        private readonly Action switchToMachineConfiguration;
        private readonly ISystemEngine systemEngine;

        private IMainFrame mainFrame;
        private PLCParameterControl plcParameterControl;
        /// <summary>
        /// Created once and reused across Show calls. Each call points it at the newly built
        /// parameter control.
        /// </summary>
        private readonly DeviceParameterSelectionControl deviceParameterSelectionControl;
        private Image configurationImg;
        private IDeviceModel deviceModel;

        public DeviceParameterSetupScreen(
            IDevicesService devicesService,
            IProjectService projectService,
            Action switchToMachineConfiguration,
            ISystemEngine systemEngine)
        {
            this.devicesService = devicesService;
            this.projectService = projectService;
            this.switchToMachineConfiguration = switchToMachineConfiguration;
            this.systemEngine = systemEngine;
            deviceParameterSelectionControl =
                new DeviceParameterSelectionControl();
        }

        public void SetDeviceModel(IDeviceModel deviceModel)
        {
            this.deviceModel = deviceModel;
        }

        public void Show()
        {
            // A new editor is built on every Show, so the image and device model present at that
            // moment are the ones used.
            plcParameterControl =
                new PLCParameterControl(devicesService,
                                        projectService,
                                        switchToMachineConfiguration,
                                        systemEngine)
                    {
                        MachineConfigurationImage = configurationImg
                    };

            // The control stays busy while the device model is loaded and the controls are placed,
            // and is cleared only after the frame shows them.
            plcParameterControl.IsBusy = true;
            plcParameterControl.SetDeviceModelToEdit(deviceModel);
            deviceParameterSelectionControl.PLCParameterControl = plcParameterControl;
            // Runs after the device model is set and the selection control is connected.
            plcParameterControl.RegisterEventHandler();

            // The right panel is hidden because this step uses only the centre and left areas.
            mainFrame.IsRightHandPanelVisible = false;
            mainFrame.ShowCenter(plcParameterControl);
            mainFrame.ShowLeft(deviceParameterSelectionControl);

            plcParameterControl.IsBusy = false;
        }

        public IMainFrame MainFrame
        {
            set { mainFrame = value; }
        }

        public void SetConfigurationImage(Image img)
        {
            configurationImg = img;
        }

        /// <summary>
        /// Throws a NullReferenceException if Show has never been called, because the editor is
        /// still null.
        /// </summary>
        public void Cleanup()
        {
            plcParameterControl.Dispose();
        }
    }
}
