namespace GardeNor.Frame.Plugin.Workflow.OpenOrCreateProject
{
    /// <summary>
    /// All workflows in the start screen
    /// </summary>
    public interface IWorkflowBeforeProjectIsOpen
    {
        /// <summary>
        /// If we successfully closed a project, we go back to the start screen.
        /// </summary>
        void ShowStart();

        /// <summary>
        /// create a new machine from the standard machin
        /// based on a pre defined project
        /// </summary>
        void CreateNewMachine();
        /// <summary>
        /// Creates a machine from an example project, as CreateFromExample in AllWorkflows.
        /// </summary>
        void CreateNewMachineFromExample();

        /// <summary>
        /// Open existing project
        /// </summary>
        void OpenMachine();

        /// <summary>
        /// Work on Project/machine/...
        /// Download, Commission etc.
        /// </summary>
        void WorkOnProject();

        /// <summary>
        /// Entry point for the machine workflows, such as download, firmware update and
        /// commissioning.
        /// </summary>
        void OpenMachineWorkflow();

        void CreateNewMachineFromPreferredImplementation();

        void CreateNewMachineFromApplication();

        void CreateNewMachineFromEmptyProject();

        void CreateStandardMachine();

        void CreateNewMachineFromExisting();

        /// <summary>
        /// Set-only, so the chain has to be assigned before any method here switches screens.
        /// </summary>
        IWorkflowChain WorkflowChain { set; }

        /// <summary>
        /// for cleanup reasons, we need to know if there is any workflow active
        /// </summary>
        bool IsAnyWorkflowActive { get; }

        /// <summary>
        /// Pairs with IsAnyWorkflowActive, which tells the caller whether there is anything to
        /// clean up.
        /// </summary>
        void Cleanup();
        /// <summary>
        /// The help entries match HelpQuickOverview, HelpELearning, HelpExamples and
        /// HelpTrainingManual in AllWorkflows.
        /// </summary>
        void HelpQuickOverview();
        void HelpELearning();
        void HelpExamples();

        void HelpTrainingManual();
        void BrowseLastUsedProjects();
        /// <summary>
        /// Extracts an archive and then continues into the WorkOnProject screen.
        /// </summary>
        void ExtractArchiveAndWorkOnProject();
    }
}
