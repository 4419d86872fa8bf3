/*
 * Workflow item for working on an open project. Show makes the bottom panel expandable and shows
 * the classic host if there is one. It then brings the main window to the front, builds a chain of
 * sub-workflows and shows them in a machine tab. The chain holds machine configuration, report,
 * commissioning, programming and project properties, each under its AllWorkflows key. MainFrame
 * must be set before Show, because Show and Cleanup use it directly. Cleanup restores the bottom
 * panel's earlier setting and disposes the properties workflow.
 */
using GardeNor.Frame.Plugin.CoDeSys.Commissioning;
using GardeNor.Frame.Plugin.Classic;
using System.Windows;
using GardeNor.Frame.Plugin.CoDeSys.Properties;
using GardeNor.Frame.Plugin.Domain.MachineWorkflows;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Workflow.OpenOrCreateProject;

namespace GardeNor.Frame.Plugin.Workflow
{
	public class WorkOnProject : IWorkOnProject, IWorkflowItem, IWorflowItemCleanup, IWorkflowChainCleanup
	{
		private readonly IClassicFrameHost classicFrameHost;
        private readonly IOnlineService onlineService;
		private readonly IFirmwareLoader firmwareLoader;
		private readonly IMainWindow mainWindow;
		private readonly ISystemEngine systemEngine;
		
        private readonly IDevicesService devicesService;
        private readonly IProjectService projectService;
        private readonly IProjectInformationService projectInformationService;
		private readonly IWorkflowBeforeProjectIsOpen workflowBeforeProjectIsOpen;

		/// <summary>
		/// This stays null until Show builds it, so SubWorkflowChain returns null and SwitchTo
		/// cannot work before Show.
		/// </summary>
		private WorkflowChain chain;
		private IMainFrame mainFrame;
		private Properties.ProjectProperties properties;
		/// <summary>
		/// Holds the panel setting seen at Show, so Cleanup can put it back.
		/// </summary>
		private bool messageViewWasExpandableBefore;

		public WorkOnProject(
			IDevicesService devicesService, 
			IProjectService projectService, 
			IProjectInformationService projectInformationService, 
			IClassicFrameHost classicFrameHost, 
			IOnlineService onlineService,
			IFirmwareLoader firmwareLoader,
			IMainWindow mainWindow,
			ISystemEngine systemEngine,
			IWorkflowBeforeProjectIsOpen workflowBeforeProjectIsOpen)
		{
			this.devicesService = devicesService;
			this.projectService = projectService;
			this.projectInformationService = projectInformationService;
            this.classicFrameHost = classicFrameHost;
            this.onlineService = onlineService;
			this.firmwareLoader = firmwareLoader;
			this.mainWindow = mainWindow;
			this.systemEngine = systemEngine;
			this.workflowBeforeProjectIsOpen = workflowBeforeProjectIsOpen;
		}

		#region IWorkOnProject Members

		public WorkflowChain SubWorkflowChain()
		{
			return this.chain;
		}
		
		public void Show()
		{
			// The current value is saved before it is set to true, so Cleanup can restore it.
			messageViewWasExpandableBefore = mainFrame.IsBottomPanelExpandable;
			this.mainFrame.IsBottomPanelExpandable = true;
			
			// The classic host may be null, and then only this first show is skipped, while the
			// same null still goes to the commissioning and programming workflows.
			if(this.classicFrameHost != null)
			{
				this.classicFrameHost.InitialShow();
			}
			
			this.mainWindow.BringToFrontAgain();
			
			// A new chain is built on every Show and replaces the one before.
			this.chain = this.SetupWorkflowChain();
			
			
			ViewModel.MachineTabModel machineTabModel = new ViewModel.MachineTabModel(this.chain);
			machineTabModel.MainFrame = this.mainFrame;
			machineTabModel.Show();
			
		}

		public IMainFrame MainFrame
		{
			set
			{
				this.mainFrame = value;
			}
		}
		
		
		public void SwitchTo(AllWorkflows workflowItem)
		{
			this.chain.SwitchTo(workflowItem);
		}
		#endregion
		
		private WorkflowChain SetupWorkflowChain()
		{
			WorkflowChain subWorkflows = new WorkflowChain();
			
			// The delegate captures this local chain, so the machine configuration workflow can
			// switch to Programming within the chain being built here.
			Configuration.MachineConfigurationWorkflow machineSetupWorkflow = new Configuration.MachineConfigurationWorkflow(this.devicesService, 
			                                                  this.projectService, 
			                                                  this.onlineService,
			                                                  delegate{subWorkflows.SwitchTo(AllWorkflows.Programming);},
			                                                  this.firmwareLoader,
															  this.mainWindow,
															  this.systemEngine);
			
			
			subWorkflows.Add(machineSetupWorkflow, this.mainFrame, AllWorkflows.MachineConfigurationWorkflow);
			
			
			// PrimaryProject is read only once, when the chain is built.
			Workflow.Report.ReportWorkflowItem reportWorkflow = new Report.ReportWorkflowItem(this.projectService.PrimaryProject,
				projectInformationService);
			subWorkflows.Add(reportWorkflow, this.mainFrame, AllWorkflows.Report);
			
			
			Commissioning.CommissioningWorkflow commissioningWorkflow = new Commissioning.CommissioningWorkflow(this.projectService, 
			                                  this.devicesService,
			                                  this.onlineService,
			                                  false,
			                                  this.firmwareLoader,
											  this.systemEngine,
											  this.classicFrameHost);
			
			subWorkflows.Add(commissioningWorkflow, this.mainFrame, AllWorkflows.Commissioning);
			
			
			Program.Programming programmingWorkflow = new Program.Programming(this.classicFrameHost);
			subWorkflows.Add(programmingWorkflow, this.mainFrame, AllWorkflows.Programming);
			
			
			// It is kept in a field because it is the only sub-workflow that Cleanup disposes.
			this.properties = new Properties.ProjectProperties(this.projectService, this.projectInformationService, this.workflowBeforeProjectIsOpen);
			subWorkflows.Add(this.properties, this.mainFrame, AllWorkflows.ProjectProperties);
						
			return subWorkflows;
		}

		#region IWorflowItemCleanup Members

		public void Cleanup()
		{
			// If Show never ran, the saved value is still its default of false, and that is what
			// gets written.
			this.mainFrame.IsBottomPanelExpandable = messageViewWasExpandableBefore;
			if (this.properties != null)
				this.properties.Dispose();
		}

		#endregion
	}
}
