/*
 * Opens the start screen in create-new-machine mode: Show highlights that button, places the start
 * control in the frame's left area and passes null to HandleProjectSelected. The MainFrame setter
 * must be called before Show, which uses mainFrame.
 */
using GardeNor.Frame.Plugin.Controls.OpenOrCreateProject;
using GardeNor.Frame.Plugin.Domain.OpenOrCreateProject;
using GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject;

namespace GardeNor.Frame.Plugin.Workflow.OpenOrCreateProject
{
  public class CreateMachineFromEmpty : IWorkflowItem
  {
    private readonly IWhereAreTheProjects whereAreTheProjects;
    private readonly StartControl startControl;
    private readonly CreateNewProject createNewProject;
    private IMainFrame mainFrame;

    public CreateMachineFromEmpty(IWhereAreTheProjects whereAreTheProjects, StartControl startControl, CreateNewProject createNewProject)
    {
      this.whereAreTheProjects = whereAreTheProjects;
      this.startControl = startControl;
      this.createNewProject = createNewProject;
    }

    public void Show()
    {
      startControl.HighlightCreateNewMachineButton();
      mainFrame.ShowLeft(startControl);
      createNewProject.HandleProjectSelected(null);
    }

    public IMainFrame MainFrame
    {
      set
      {
        mainFrame = value;
      }
    }
  }
}
