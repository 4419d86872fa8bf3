/*
 * Groups the machine workflows (commissioning a machine, uploading a project, updating firmware,
 * commissioning a project) so they are added and reached together. The constructor stores services
 * and prepares the right-hand info panel. Show builds a new inner WorkflowChain, registers the
 * four workflows in it under their AllWorkflows keys and displays the start and info controls. The
 * public methods then switch that inner chain, except DownloadToMachine. MainFrame has to be set
 * before Show, because Show passes it to every Add and calls ShowLeft and ShowRight on it.
 */
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.CoDeSys.Commissioning;
using GardeNor.Frame.Plugin.Controls.OpenOrCreateProject;
using GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject;
using GardeNor.Frame.Plugin.Domain.OpenOrCreateProject;
using GardeNor.Frame.Plugin.Localisation;
using System;
using GardeNor.Frame.Plugin.Domain.MachineWorkflows;
using GardeNor.Frame.Plugin.Util;
using GardeNor.Frame.Plugin.Workflow.Commissioning;
using GardeNor.Frame.Plugin.Classic;

namespace GardeNor.Frame.Plugin.Workflow.MachineWorkflows
{
    /// <summary>
    /// The various Machine workflows are encapsulated in this container, so they can be activated in one batch
    /// </summary>
    public class MachineWorkflow : IWorkflowItem, IMachineWorkflow, IWorkflowChainCleanup
    {
        private readonly StartControl startControl;
        private readonly IWhereAreTheProjects whereAreTheProjects;
        private readonly IProjectService projectService;
        private readonly IDevicesService devicesService;
        private readonly IOnlineService onlineService;
        private readonly ISpecialPaths specialPaths;
        private readonly IFirmwareLoader firmwareLoader;
        private readonly Action downloadToMachine;
        private readonly ISystemEngine systemEngine;
        private readonly GeneralInfoControl infoControl;
        private readonly IClassicFrameHost classicFrameHost;

        public MachineWorkflow(StartControl startControl, IWhereAreTheProjects whereAreTheProjects, IProjectService projectService, IDevicesService devicesService, IOnlineService onlineService, ISpecialPaths specialPaths, IFirmwareLoader firmwareLoader, Action downloadToMachine, ISystemEngine systemEngine, IClassicFrameHost classicFrameHost)
        {
            this.startControl = startControl;
            this.whereAreTheProjects = whereAreTheProjects;
            this.projectService = projectService;
            this.devicesService = devicesService;
            this.onlineService = onlineService;
            this.specialPaths = specialPaths;
            this.firmwareLoader = firmwareLoader;
            this.downloadToMachine = downloadToMachine;
            this.systemEngine = systemEngine;
            this.classicFrameHost = classicFrameHost;

            // The info panel's texts are fixed at construction, so a repeated Show reuses the same
            // control.
            var viewModel = new GeneralInfoModel
            {
                Title = new Loc("Project:General_Info").Text,
                Message = new Loc("Project:Start_MachineWorkflows_Tooltip").Text
            };

            infoControl = new GeneralInfoControl { DataContext = viewModel };
        }

        /// <summary>
        /// Write-only. Show replaces this field with its own inner chain, so a chain assigned here
        /// is in effect only until Show runs.
        /// </summary>
        public IWorkflowChain WorkflowChain
        {
            set { workflowChain = value; }
        }

        /// <summary>
        /// Adding workflows to the inner chain
        /// </summary>
        public void Show()
        {
            // A new chain is created on every Show; workflowCleanupChain and workflowChain then
            // point to the same object, which SubWorkflowChain hands out.
            workflowCleanupChain = new WorkflowChain();
            this.workflowChain = workflowCleanupChain;

            // CommissioningMachine receives this instance, as does the commissioning workflow
            // below through its MachineWorkflow property.
            var commissiongMachine = new CommissioningMachine(whereAreTheProjects, projectService, specialPaths, this);
            this.workflowChain.Add(commissiongMachine, mainFrame, AllWorkflows.CommissioningMachine);

            var commissioning = new CommissioningUploadProject(projectService, devicesService, onlineService, firmwareLoader, systemEngine, classicFrameHost);
            this.workflowChain.Add(commissioning, mainFrame, AllWorkflows.CommissioningUploadProject);

            var updateFirmware = new UpdateFirmware(devicesService, firmwareLoader);
            this.workflowChain.Add(updateFirmware, mainFrame, AllWorkflows.UpdateFirmware);

            var commission = new Commissioning.CommissioningWorkflow(projectService, devicesService, onlineService, true, firmwareLoader, systemEngine, classicFrameHost)
            {
                MainFrame = mainFrame,
                MachineWorkflow = this
            };

            this.workflowChain.Add(commission, mainFrame, AllWorkflows.Commissioning);

            this.mainFrame.ShowLeft(startControl);
            this.mainFrame.ShowRight(infoControl);
        }

        public IMainFrame MainFrame
        {
            set { this.mainFrame = value; }
        }

        /// <summary>
        /// This method and the other switch methods rely on Show having built the inner chain.
        /// Before that, they switch whatever chain was assigned through WorkflowChain, or fail on
        /// null if none was.
        /// </summary>
        public void CommissioningMachine()
        {
            this.workflowChain.SwitchTo(AllWorkflows.CommissioningMachine);
        }

        public void CommissioningUploadProject()
        {
            this.workflowChain.SwitchTo(AllWorkflows.CommissioningUploadProject);
        }

        public void UpdateFirmware()
        {
            this.workflowChain.SwitchTo(AllWorkflows.UpdateFirmware);
        }

        /// <summary>
        /// Runs the delegate given to the constructor directly; no chain is involved.
        /// </summary>
        public void DownloadToMachine()
        {
            downloadToMachine();
        }

        public void CommissioningProject()
        {
            this.workflowChain.SwitchTo(AllWorkflows.Commissioning);
        }

        /// <summary>
        /// Null until Show has run at least once; afterwards it is the chain built by the latest
        /// Show.
        /// </summary>
        public WorkflowChain SubWorkflowChain()
        {
            return workflowCleanupChain;
        }

        private IMainFrame mainFrame;
        private WorkflowChain workflowCleanupChain;
        private IWorkflowChain workflowChain;
    }
}
