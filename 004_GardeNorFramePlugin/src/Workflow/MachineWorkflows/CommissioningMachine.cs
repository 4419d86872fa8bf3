/*
 * Workflow step for picking a machine project to commission. On the first Show it builds the
 * browse, selection and information controls, connects the browser's folder events to the
 * open-or-create model, and then places the controls in the main frame. Cleanup disposes only the
 * information panel, which the next Show rebuilds; the other controls are built once and reused.
 * ShowCommissioningWorkflow hands control to the machine workflow controller. MainFrame must be
 * set before the first Show, because Information takes the frame when it is constructed.
 */
using GardeNor.Frame.Plugin.Controls.MachineWorkflows;
using GardeNor.Frame.Plugin.Controls.OpenOrCreateProject;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.MachineWorkflows;
using GardeNor.Frame.Plugin.Domain.OpenOrCreateProject;
using GardeNor.Frame.Plugin.Util;
using GardeNor.Frame.Plugin.ViewModel.MachineWorkflows;
using GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject;

namespace GardeNor.Frame.Plugin.Workflow.MachineWorkflows {
  public class CommissioningMachine : IWorkflowItem, ICommissioningMachine, IWorflowItemCleanup {
    private readonly IWhereAreTheProjects whereAreTheProjects;
    private readonly IProjectService projectService;
    private readonly ISpecialPaths specialPaths;
    private IMainFrame mainFrame;
    private BrowseMachineProjectModel browseMachineProjectModel;
    private BrowseMachineProjectControl browseMachineProjectControl;
    private MachineSelectionControl machineSelectionControl;
    private OpenOrCreateFromExistingMachineModel openOrCreateFromExistingMachineModel;
    private Information information;
    /// <summary>
    /// Guards InititializeControls so that the controls and their event subscriptions are created
    /// only once.
    /// </summary>
    private bool initialized;
    private CommissioningMachineTabControl commissioningMachineTabControl;
    private OpenProjectForCommissioningTask openProjectForCommissioningTask;
    private readonly IMachineWorkflow controller;

    public CommissioningMachine(IWhereAreTheProjects whereAreTheProjects, IProjectService projectService, ISpecialPaths specialPaths, IMachineWorkflow controller) {
      this.whereAreTheProjects = whereAreTheProjects;
      this.projectService = projectService;
      this.controller = controller;
      this.specialPaths = specialPaths;
    }

    private void InititializeControls() {
      if (this.initialized) return;

      // The task receives this instance so that it can call back into this workflow item.
      openProjectForCommissioningTask = new OpenProjectForCommissioningTask(projectService, this);
      commissioningMachineTabControl = new CommissioningMachineTabControl();
      browseMachineProjectModel = new BrowseMachineProjectModel(specialPaths);
      openOrCreateFromExistingMachineModel = new OpenOrCreateFromExistingMachineModel(whereAreTheProjects, projectService, openProjectForCommissioningTask);

      machineSelectionControl = new MachineSelectionControl {Model = openOrCreateFromExistingMachineModel};
      // The filter is initialised before the model's handler is attached to FileTypeFilter.
      machineSelectionControl.ViewModel.InitializeFilter ();
      machineSelectionControl.ViewModel.FileTypeFilter += openOrCreateFromExistingMachineModel.filterTypeFilter;

      browseMachineProjectControl = new BrowseMachineProjectControl(browseMachineProjectModel) {DataContext = openOrCreateFromExistingMachineModel};

      // Captures mainFrame now. A frame set later is only picked up after Cleanup lets Show
      // rebuild the panel.
      information = new Information(mainFrame, machineSelectionControl, projectService, openProjectForCommissioningTask);

      // Folder selections and clears in the browser reach the open-or-create model, which is also
      // the browse control's DataContext.
      browseMachineProjectModel.FolderSelected += openOrCreateFromExistingMachineModel.SelectedPathChanged;
      browseMachineProjectModel.ClearFolderSelection += openOrCreateFromExistingMachineModel.ClearSelection;
      initialized = true;
    }

    public void Show() {
      this.InititializeControls();
      // information is null after Cleanup. It is then rebuilt with the current mainFrame, reusing
      // the selection control and task from the first initialisation.
      if (information == null) {
        information = new Information(mainFrame, machineSelectionControl, projectService, openProjectForCommissioningTask);
      }
      // Runs on every Show, not only the first.
      browseMachineProjectControl.StartWithLastSelectedPath();
      browseMachineProjectModel.RefreshSelectedFolder();

      mainFrame.ShowTopCenter(commissioningMachineTabControl);
      mainFrame.ShowLeft(browseMachineProjectControl);
      mainFrame.ShowCenter(machineSelectionControl);
      information.Show();
    }

    public IMainFrame MainFrame {
      set { this.mainFrame = value; }
    }

    public void ShowCommissioningWorkflow() {
      controller.CommissioningProject();
    }

    /// <summary>
    /// Does nothing when Show has not run or the panel is already disposed; the next Show builds it again.
    /// </summary>
    public void Cleanup() {
      if (information != null) {
        information.Dispose();
        information = null;
      }
    }
  }
}
