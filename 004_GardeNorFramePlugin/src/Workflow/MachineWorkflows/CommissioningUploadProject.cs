/*
 * Workflow step that runs a source upload through a commissioning model. Show prepares the classic
 * frame host if there is one, builds the model with an application-selector dialog, and starts the
 * upload. If a primary project exists afterwards, it informs the user and starts a new
 * commissioning workflow chain in the main frame; Cleanup releases that chain.
 */
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.CoDeSys.Commissioning;
using GardeNor.Frame.Plugin.Domain.MachineWorkflows;
using GardeNor.Frame.Plugin.ViewModel.Commissioning;
using GardeNor.Frame.Plugin.Workflow.Commissioning;
using GardeNor.Frame.Plugin.Classic;

namespace GardeNor.Frame.Plugin.Workflow.MachineWorkflows {
  public class CommissioningUploadProject : IWorkflowItem, ICommissioningMachine, IWorflowItemCleanup {
    private readonly IProjectService projectService;
    private readonly IDevicesService devicesService;
    private readonly IOnlineService onlineService;
    private readonly IFirmwareLoader firmwareLoader;
    private readonly ISystemEngine systemEngine;
    private readonly IClassicFrameHost classicFrameHost;
    private WorkflowChain workflowChain;
    private IMainFrame mainFrame;
    private CommissioningWorkflow commissioningWorkflow;
    private CommissioningModel commissioningModel;

    public CommissioningUploadProject(IProjectService projectService, IDevicesService devicesService, IOnlineService onlineService, IFirmwareLoader firmwareLoader, ISystemEngine systemEngine, IClassicFrameHost classicFrameHost) {
      this.projectService = projectService;
      this.devicesService = devicesService;
      this.onlineService = onlineService;
      this.firmwareLoader = firmwareLoader;
      this.systemEngine = systemEngine;
      this.classicFrameHost = classicFrameHost;
    }

    public void Show() {
      // The host is optional; when it is null, Show goes on without it.
      if (classicFrameHost != null) {
        classicFrameHost.InitialShow();
      }
      IApplicationSelector applicationSelector = new ApplicationSelector();
      // PrimaryProject is read here before the upload and read again afterwards; the check below
      // uses the later read.
      commissioningModel = new CommissioningModel(projectService.PrimaryProject, devicesService, onlineService, applicationSelector, projectService,true);
      commissioningModel.SourceUpload();

      // With no project after the upload, there is no message and no workflow switch.
      if (projectService.PrimaryProject != null) {
        commissioningModel.InfornUserAboutUploadedProject(projectService.PrimaryProject);
        ShowCommissioningWorkflow();
      }
    }

    public IMainFrame MainFrame {
      set { this.mainFrame = value; }
    }

    public void ShowCommissioningWorkflow() {
      // Each call builds a new chain and workflow and replaces any earlier chain in the field, so
      // Cleanup reaches only the latest chain.
      workflowChain = new WorkflowChain();

      // mainFrame must already be set, because both the workflow and the chain receive it.
      commissioningWorkflow = new CommissioningWorkflow(projectService, devicesService, onlineService, true, firmwareLoader, systemEngine, classicFrameHost) {
        MainFrame = mainFrame
      };

      workflowChain.Add(commissioningWorkflow, mainFrame, AllWorkflows.Commissioning);
      workflowChain.SwitchTo(AllWorkflows.Commissioning);
    }

    public void Cleanup() {
      // Does nothing when no chain was built, for example when the upload left no primary project.
      if (workflowChain != null)
        workflowChain.CleanUp();
    }
  }
}
