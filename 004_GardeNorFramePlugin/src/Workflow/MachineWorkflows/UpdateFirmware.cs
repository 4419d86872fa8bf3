/*
 * Shows the firmware update view across three panels of the main frame: a title on the left, the
 * update control in the centre and device information on the right. Every Show creates a new
 * selection model and new controls, so no selection carries over between visits. MainFrame must be
 * assigned before Show.
 */
using GardeNor.Frame.Plugin.Controls.Configuration;
using GardeNor.Frame.Plugin.Controls.MachineWorkflows;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.MachineWorkflows;
using GardeNor.Frame.Plugin.ViewModel.MachineWorkflows;

namespace GardeNor.Frame.Plugin.Workflow.MachineWorkflows
{
    public class UpdateFirmware : IWorkflowItem
    {
        private readonly IDevicesService devicesService;
        private IMainFrame mainFrame;
        private readonly IFirmwareLoader firmwareLoader;

        public UpdateFirmware(IDevicesService devicesService, IFirmwareLoader firmwareLoader)
        {
            this.devicesService = devicesService;
            this.firmwareLoader = firmwareLoader;
        }

        public void Show()
        {
            var model = new UpdateFirmwareSelectionModel(devicesService, firmwareLoader);
            var selectionControl = new UpdateFirmwareTitleControl();
            var updateFirmwareControl = new UpdateFirmwareControl(model);
            // The information panel is built around the centre control, so both show the same
            // device selection.
            var infoControl = new DeviceInformationControl(updateFirmwareControl);
            mainFrame.ShowLeft(selectionControl);
            mainFrame.ShowCenter(updateFirmwareControl);
            mainFrame.ShowRight(infoControl);
        }

        public IMainFrame MainFrame
        {
            set { mainFrame = value; }
        }
    }
}
