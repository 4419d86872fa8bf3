using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Workflow.OpenOrCreateProject;

namespace GardeNor.Frame.Plugin.Workflow
{
  /// <summary>
  /// Allows the users to switch between the classic GUI and the new GardeNor GUI.
  /// 
  /// This class will take care of the involved steps.
  /// </summary>
  public class ToggleClassic
  {
    private readonly IProjectService projectService;
    private readonly IWorkflowBeforeProjectIsOpen workflowBeforeProjectIsOpen;
    private readonly IWorkOnProject workOnProject;

    public ToggleClassic(IWorkflowBeforeProjectIsOpen workflowBeforeProjectIsOpen, IProjectService projectService, IWorkOnProject workOnProject)
    {
      this.workflowBeforeProjectIsOpen = workflowBeforeProjectIsOpen;
      this.projectService = projectService;
      this.workOnProject = workOnProject;
    }

    /// <summary>
    /// Call, when the user wants to switch back from the old GUI to the new GUI
    /// </summary>
    public void CallWhenSwitchingBackFromClassic(AllWorkflows nextWorkflowItem)
    {
      // dispatch to the right workflow
      if (projectService.HasPrimaryProject && nextWorkflowItem != AllWorkflows.Start)
      {
        // The workflow must be in project mode before switching to the requested item.
        workflowBeforeProjectIsOpen.WorkOnProject();
        workOnProject.SwitchTo(nextWorkflowItem);
      }
      else
      {
        // start all over
        workflowBeforeProjectIsOpen.ShowStart();
      }
    }

    /// <summary>
    /// Call, when the switch is done
    /// </summary>
    public void CallWhenSwitchingToClassic()
    {
      // Releases what the pre-project workflow holds once the classic GUI has taken over.
      workflowBeforeProjectIsOpen.Cleanup();
    }
  }
}
