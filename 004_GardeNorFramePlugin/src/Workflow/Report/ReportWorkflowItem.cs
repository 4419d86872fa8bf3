/*
 * Shows the report screen with its two sub-steps, printing and customization. Setting MainFrame
 * builds a fresh inner WorkflowChain holding both sub-workflows. Show then hides the right panel,
 * creates a new print view model and control, puts the control on the left and switches to
 * printing. MainFrame therefore has to be set before Show.
 */
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.CoDeSys.Report;
using GardeNor.Frame.Plugin.CoDeSys.Properties;
using GardeNor.Frame.Plugin.Controls.Report;
using GardeNor.Frame.Plugin.ViewModel.Report;

namespace GardeNor.Frame.Plugin.Workflow.Report
{
    public class ReportWorkflowItem : IWorkflowItem, IWorkflowChainCleanup
    {
        private readonly IProjectInformationService projectInformationService;
        private ReportPrintControl reportPrintControl;

        private WorkflowChain workflowChain;

        public IMainFrame MainFrame
        {
            get { return mainFrame; }
            // Every assignment replaces the chain, dropping the workflows added to the previous
            // one.
            set
            {
                mainFrame = value;

                this.workflowChain = new WorkflowChain();
                this.workflowChain.Add(new ReportPrintingWorkflowItem(project), mainFrame,
                    AllWorkflows.ReportPrinting);
                this.workflowChain.Add(new ReportCustomizationWorkflowItem(project), mainFrame,
                    AllWorkflows.ReportCustomization);
            }
        }

        private IMainFrame mainFrame;
        private readonly Domain.IProject project;

        public ReportWorkflowItem(Domain.IProject project, IProjectInformationService projectInformationService)
        {
            this.projectInformationService = projectInformationService;
            this.project = project;
        }

        public void initialize()
        {
            var pageSettingsService = new PageSettingsService();
            

            // The lambdas read this.workflowChain when they are invoked, so they follow the chain
            // from the latest MainFrame assignment.
            var reportPrintModel =
                new ReportPrintModel(pageSettingsService, 
                    project,
                    () => this.workflowChain.SwitchTo(AllWorkflows.ReportPrinting), 
                    () => this.workflowChain.SwitchTo(AllWorkflows.ReportCustomization),
                    projectInformationService);
            reportPrintControl = new ReportPrintControl {DataContext = reportPrintModel};
        }

        public void Show()
        {	            
            this.MainFrame.IsRightHandPanelVisible = false;
            
            // Called on each Show, so each showing gets a new ReportPrintModel and control.
            initialize();

            this.MainFrame.ShowLeft(reportPrintControl);

            this.workflowChain.SwitchTo(AllWorkflows.ReportPrinting);
        }

        /// <summary>
        /// Returns the chain object built in the MainFrame setter; it is null if MainFrame was
        /// never set.
        /// </summary>
        public WorkflowChain SubWorkflowChain()
        {
            return this.workflowChain;
        }
    }
}
