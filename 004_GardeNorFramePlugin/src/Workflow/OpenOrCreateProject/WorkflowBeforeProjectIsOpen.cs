/*
 * Maps start-page actions (opening, the various ways to create a machine, help pages and the start
 * page) to switches on a shared workflow chain. One further action extracts an archive through the
 * project service. The chain is not a constructor argument; it is assigned through the write-only
 * WorkflowChain property. Every member other than the constructor and that setter can reach the
 * chain, so it must be assigned before any of them is called.
 */
using GardeNor.Frame.Plugin.CoDeSys;
namespace GardeNor.Frame.Plugin.Workflow.OpenOrCreateProject
{
    public class WorkflowBeforeProjectIsOpen : IWorkflowBeforeProjectIsOpen
    {
        private readonly IProjectService projectService;
        /// <summary>
        /// Null until WorkflowChain is set; any switch before then throws a NullReferenceException.
        /// </summary>
        private IWorkflowChain workflowChain ;

        public WorkflowBeforeProjectIsOpen(IProjectService projectService)
        {
            this.projectService = projectService;
        }

        #region IWorkflowOpenOrCreateProject Members

        /// <summary>
        /// OpenMachine and CreateNewMachine are explicit interface implementations and are callable
        /// only through an IWorkflowBeforeProjectIsOpen reference.
        /// </summary>
        void IWorkflowBeforeProjectIsOpen.OpenMachine()
        {
            workflowChain.SwitchTo(AllWorkflows.OpenExisting);
        }

        void IWorkflowBeforeProjectIsOpen.CreateNewMachine()
        {
            workflowChain.SwitchTo(AllWorkflows.CreateNewMachine);
        }

        public void CreateNewMachineFromExample()
        {
            workflowChain.SwitchTo(AllWorkflows.CreateFromExample);
        }

        public void WorkOnProject()
        {
            workflowChain.SwitchTo(AllWorkflows.WorkOnProject);
        }

        public void CreateNewMachineFromPreferredImplementation()
        {
            workflowChain.SwitchTo(AllWorkflows.PreferredImplementation);
        }

        public void CreateNewMachineFromApplication()
        {
            workflowChain.SwitchTo(AllWorkflows.CreateFromApplication);
        }

        public void BrowseLastUsedProjects()
        {
            workflowChain.SwitchTo(AllWorkflows.OpenLastUsed);
        }

        public void ExtractArchiveAndWorkOnProject()
        {
            projectService.CallExtractArchiveCmd();
            // The switch happens only if a primary project exists after the extract command;
            // otherwise the current workflow stays.
            if (projectService.HasPrimaryProject)
                WorkOnProject();
        }

        public void CreateNewMachineFromEmptyProject()
        {
            workflowChain.SwitchTo(AllWorkflows.CreateFromEmpty);
        }
        
        public void CreateStandardMachine()
        {
            workflowChain.SwitchTo(AllWorkflows.CreateStandardMachine);
        }

        public void CreateNewMachineFromExisting()
        {
            workflowChain.SwitchTo(AllWorkflows.CreateFromExisting);
        }

        public void OpenMachineWorkflow()
        {
            workflowChain.SwitchTo(AllWorkflows.MachineWorkflow);
        }

        #endregion

        public IWorkflowChain WorkflowChain
        {
            set { workflowChain = value; }
        }

        public bool IsAnyWorkflowActive
        {
            // Reports whether the chain is currently in any workflow.
            get { return workflowChain.IsCurrentlySwitchedToAnyWorkflow; }
        }

        public void Cleanup()
        {
            // Delegates cleanup to the chain; this class holds no other state of its own.
            workflowChain.CleanUp();
        }

        // Help menu
        public void HelpQuickOverview()
        {
            workflowChain.SwitchTo(AllWorkflows.HelpQuickOverview);
        }

        public void HelpExamples()
        {
            workflowChain.SwitchTo(AllWorkflows.HelpExamples);
        }

        public void HelpELearning()
        {
            workflowChain.SwitchTo(AllWorkflows.HelpELearning);
        }

        public void HelpTrainingManual()
        {
            workflowChain.SwitchTo(AllWorkflows.HelpTrainingManual);
        }

        public void ShowStart()
        {
            workflowChain.SwitchTo(AllWorkflows.Start);
        }

    }
}
