namespace GardeNor.Frame.Plugin.Workflow.OpenOrCreateProject
{
    using GardeNor.Frame.Plugin.Domain;

    /// <summary>
    /// Describes the initial workflow of opening a project.
    /// From this point, a user can continue or stop the workflow
    /// </summary>
    public class StartWorkflow : IWorkflowItem
    {
        /// <summary>
        /// The contract for the next workflow which is launched when a workflow is about to happen
        /// </summary>
        private readonly IWorkflowBeforeProjectIsOpen workflowBeforeProjectIsOpen;

        /// <summary>
        /// Initializes a new instance of the StartWorkflow class.
        /// </summary>
        /// <param name="workflowBeforeProjectIsOpen">The concrete class which initializes the next workflow.
        /// This class provides the methods.</param>
        public StartWorkflow(IWorkflowBeforeProjectIsOpen workflowBeforeProjectIsOpen)
        {
            this.workflowBeforeProjectIsOpen = workflowBeforeProjectIsOpen;
        }

        /// <summary>
        /// Shows to list of recently used project and allows the user to open one of these project or cancel the action.
        /// </summary>
        public void Show()
        {
            this.workflowBeforeProjectIsOpen.BrowseLastUsedProjects();
        }

        /// <summary>
        /// This workflow step doesn't use the mainframe object to show the content, so this property is empty.
        /// </summary>
        public IMainFrame MainFrame
        {
            set
            {
                // do nothing, here is not used (only for opening a project)
            }
        }
    }
}
