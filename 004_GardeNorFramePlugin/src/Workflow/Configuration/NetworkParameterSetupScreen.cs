/*
 * A workflow step that shows the PLC parameter editor in the centre and the network parameter
 * selection on the left, with the right-hand panel hidden. MainFrame must be set before Show.
 * SetConnectionModel links the two controls and passes them the connection model. Both Cleanup and
 * Dispose copy network parameters from the start device to the end device; Cleanup saves the
 * editor values first, while Dispose disposes the PLC control first.
 */
using System;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.Controls.Configuration;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.Configuration;

namespace GardeNor.Frame.Plugin.Workflow.Configuration
{
    public class NetworkParameterSetupScreen : IWorkflowItem, IWorflowItemCleanup, IDisposable
    {
        /// <summary>
        /// Assigned only through the MainFrame setter. Show dereferences it, so calling Show before
        /// the setter throws a NullReferenceException.
        /// </summary>
        IMainFrame mainFrame;
        readonly PLCParameterControl plcParameterControl;
        readonly NetworkParameterSelectionControl networkParameterSelectionControl;

        public NetworkParameterSetupScreen(
            IDevicesService devicesService,
            IProjectService projectService,
            Action switchToMachineConfiguration,
            ISystemEngine systemEngine)
        {
            plcParameterControl = new PLCParameterControl(devicesService, projectService, switchToMachineConfiguration, systemEngine);
            networkParameterSelectionControl = new NetworkParameterSelectionControl(projectService);
        }

        #region IWorkflowItem Members

        public void Show()
        {
            mainFrame.IsRightHandPanelVisible = false;
            mainFrame.ShowCenter(plcParameterControl);
            mainFrame.ShowLeft(networkParameterSelectionControl);
            // The copied flag is cleared on every Show, after both controls are placed.
            networkParameterSelectionControl.IsParameterAlreadyCopiedToEndPort = false;
        }

        public IMainFrame MainFrame
        {
            set { mainFrame = value; }
        }
        #endregion

        public void SetConnectionModel(IConnectionModel connectionModel)
        {
            // The PLC control is handed to the selection control before the connection model is
            // applied. Both are created in the constructor, so neither is null here.
            networkParameterSelectionControl.PLCParameterControl = plcParameterControl;
            networkParameterSelectionControl.SetConnectionModel(connectionModel);
        }

        public void SetConfigurationImage(Image img)
        {
            plcParameterControl.MachineConfigurationImage = img;
        }

        public void Cleanup()
        {
            // Values in the PLC editor are saved before parameters are copied between devices.
            plcParameterControl.SaveCurrentEditorValues();
            networkParameterSelectionControl.CopyNetworkParameterFromStartToEndDevice();
        }

        public void Dispose()
        {
            plcParameterControl.Dispose();
            networkParameterSelectionControl.CopyNetworkParameterFromStartToEndDevice();
        }
    }
}
