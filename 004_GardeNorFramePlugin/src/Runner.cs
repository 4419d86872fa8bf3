/*
 * Entry point of the plugin's own user interface. Run builds the whole object graph by hand:
 * logging, message and prompt sinks, the services, the main window with its model and frame
 * panels, and then every workflow. Construction order matters, because later objects receive
 * earlier ones through their constructors. Several instances are also published through the static
 * holder DoNotUseOnlyNeededForClassicView for the classic view. Control then passes to the Windows
 * Forms message loop, and any exception during setup or while the loop runs is logged, shown in a
 * message box and rethrown.
 */
using System;
using System.Windows;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceObject;
using log4net.Config;
using Microsoft.Win32;
using GardeNor.Frame.Plugin.Classic;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.CoDeSys.Commissioning;
using GardeNor.Frame.Plugin.CoDeSys.Properties;
using GardeNor.Frame.Plugin.CoDeSys.Report;
using GardeNor.Frame.Plugin.Domain.MachineWorkflows;
using GardeNor.Frame.Plugin.Domain.OpenOrCreateProject;
using GardeNor.Frame.Plugin.Domain.Properties;
using GardeNor.Frame.Plugin.Logging;
using GardeNor.Frame.Plugin.Properties;
using GardeNor.Frame.Plugin.Util;
using GardeNor.Frame.Plugin.ViewModel;
using GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject;
using GardeNor.Frame.Plugin.Workflow;
using GardeNor.Frame.Plugin.Workflow.Help;
using GardeNor.Frame.Plugin.Workflow.MachineWorkflows;
using GardeNor.Frame.Plugin.Workflow.OpenOrCreateProject;
using GardeNor.Plugin.Interfaces;
using LogManager = log4net.LogManager;

namespace GardeNor.Frame.Plugin
{
	[TypeGuid("{E4E42F91-B148-42be-A9D9-F25C1FF2BEAB}")]
	public class Runner : IRunnable
	{
		/// <summary>
		/// Relative folder that the Help workflows append directly to SpecialPaths.RootPath, with
		/// no separator added in between.
		/// </summary>
		public static readonly string ROOT_PATH_TO_LEARNINGCENTER = "NewGUI";
        /// <summary>
        /// On Windows this gives "NewGUI\ProjectTemplateReferences". WhereAreTheProjects receives
        /// it appended directly to SpecialPaths.RootPath.
        /// </summary>
        public static readonly string PATH_TO_PROJECTS = "NewGUI" + System.IO.Path.DirectorySeparatorChar +"ProjectTemplateReferences";
		/// <summary>
		/// File name joined to the firmware configuration folder when the download-to-machine
		/// application is started.
		/// </summary>
		private const string NameOfDownloadToMachineConfigurationFile = "DownLoadToMachine.xml";


        public void Run()
		{
			try
			{
                SpecialPaths specialPaths = new SpecialPaths(new PathSettings());

				// Logging and the UserMessage sinks are installed before any service is built, so
				// the constructors that follow already have a logger and message sinks available.
				InitializeLogging();
				UserMessage.SetMessageSink(new CoDeSysMessageStorage());
				UserMessage.SetUserPromptSink(new CoDeSysUserPrompt());

				var systemEngine = new SystemEngine();
				var helpService = new HelpService();
				// Static holders give classic-view code access to the same help service, project
				// service and frame host instances used here.
				DoNotUseOnlyNeededForClassicView.HelpService = helpService;
				var lengthyOperationModel = new LengthyOperationModel();

				var projectService = new ProjectService(systemEngine, lengthyOperationModel, specialPaths);
                // Deleting a project object also removes its report item parameters through this
                // static handler. The subscription stays for as long as projectService exists.
                projectService.AfterObjectDeleted += GardeNor.Frame.Plugin.CoDeSys.Report.ProjectItemReportService.RemoveProjectReportItemsParameters;
				var projectSaver = new ProjectSaver(projectService);
				DoNotUseOnlyNeededForClassicView.ProjectService = projectService;
				var codeSysFrame = new CodeSysFrame(systemEngine, lengthyOperationModel);
				var classicFrameHost = new ClassicFrameHost(codeSysFrame, systemEngine);
				DoNotUseOnlyNeededForClassicView.ClassicFrameHost = classicFrameHost;
				// Created early because many objects depend on it, but its WorkflowChain is only
				// assigned near the end of SetupWorkflowItems.
				var workflowBeforeProjectIsOpen = new WorkflowBeforeProjectIsOpen(projectService); 
				var mainWindowModel = new MainWindowModel(classicFrameHost, projectSaver, helpService, workflowBeforeProjectIsOpen, projectService, systemEngine);
				// The object initializer sets the DataContext of the nested language selection and
				// lengthy-operation controls. The lengthy-operation control shares its model with
				// the project, frame, devices and online services.
				var mainWindowControl = new MainWindowControl(classicFrameHost, mainWindowModel, specialPaths, systemEngine)
				{
				    LanguageSelectionControl = { DataContext = new LanguageSelectionModel(projectService) },
				    LengthyOperation =
				    {
				        DataContext = lengthyOperationModel
				    }
				};
			    var mainWindow = new MainWindowForm(projectService, classicFrameHost) { Control = mainWindowControl };
                // MainFrame takes the control's panels and layout root, then becomes that
                // control's data context, so the workflows registered later with mainFrame show up
                // in these panels.
                var mainFrame = new MainFrame(mainWindowControl.PanelLeft, mainWindowControl.PanelInCenter, mainWindowControl.PanelRight, mainWindowControl.panelTopCenter, mainWindowControl.LayoutRoot);
				mainWindowControl.SetDataContext(mainFrame);

			    var languagesService = new LanguagesService();
                var whereAreTheProjects = new WhereAreTheProjects(SpecialPaths.RootPath + PATH_TO_PROJECTS, languagesService);
                var devicesService = new DevicesService(projectService, lengthyOperationModel);
				var duplicator = new ProjectDuplicatorWithDialog(specialPaths);
				var projectInformationService = new ProjectInformationService();
				var onlineService = new OnlineService(projectService, lengthyOperationModel);
				var externalApplicationService = new ExternalApplicationService();
                // Both firmware folders come from settings and are appended directly to
                // SpecialPaths.RootPath.
                var firmwareLoader = new FirmwareLoader(externalApplicationService,
                                                                SpecialPaths.RootPath + Properties.Settings.Default.FirmwareConfigurationFolder,
                                                                SpecialPaths.RootPath + Properties.Settings.Default.FirmwareLoadersFolder,
                                                                onlineService,
                                                                devicesService,
                                                                languagesService);

				// All workflows must be wired before the message loop starts.
				SetupWorkflowItems(projectService, mainFrame, duplicator, workflowBeforeProjectIsOpen, whereAreTheProjects, devicesService,
					classicFrameHost, projectInformationService, onlineService, mainWindow, externalApplicationService, specialPaths, languagesService, firmwareLoader, systemEngine, mainWindowModel);

				// Blocks until the main window closes.
				System.Windows.Forms.Application.Run(mainWindow);
				}
			catch (Exception exc)
			{
				Log.Error("Unhandled exception", exc);
				MessageBox.Show(exc.ToString());
                // A bare throw rethrows the exception with its original stack trace after it has
                // been logged and shown.
                throw;
			}
		}

        /// <summary>
        /// Uses NewGUI\log4net.config under the root path when that file exists. Otherwise it falls
        /// back to a DefaultLogger writing a log file directly under the root path. Note that here
        /// a separator is inserted between RootPath and "NewGUI", unlike the static path fields.
        /// </summary>
        private static void InitializeLogging()
        {
            string log4netConfigFile = SpecialPaths.RootPath + System.IO.Path.DirectorySeparatorChar + "NewGUI" + System.IO.Path.DirectorySeparatorChar + "log4net.config";
            if(System.IO.File.Exists(log4netConfigFile))
            {
                Log.SetLogger(new Log4NetLogger(log4netConfigFile));
            }
            else
            {
                Log.SetLogger(new DefaultLogger(SpecialPaths.RootPath + "IXMETORNewGui.log"));
            }
        }

		/// <summary>
		/// Creates each workflow and registers it in one WorkflowChain under an AllWorkflows key,
		/// all sharing mainFrame. Many of these objects share single instances of startControl,
		/// workOnProject, createNewProjectFromExisting and openReadOnlyProject.
		/// </summary>
		private static void SetupWorkflowItems(IProjectService projectService, IMainFrame mainFrame, IProjectDuplicator duplicator, IWorkflowBeforeProjectIsOpen workflowBeforeProjectIsOpen, IWhereAreTheProjects whereAreTheProjects, IDevicesService devicesService,
			ClassicFrameHost classicFrameHost, IProjectInformationService projectInformationService, IOnlineService onlineService, MainWindowForm mainWindow, IExternalApplicationService externalApplicationService, ISpecialPaths specialPaths, ILanguagesService languagesService, IFirmwareLoader firmwareLoader, ISystemEngine systemEngine,
                                        MainWindowModel mainWindowModel)
		{
			var workflowChain = new WorkflowChain();

			// This single WorkOnProject instance is given to the main window model, to the three
			// project creators, to OpenProject and ToggleClassic, and is itself registered as a
			// workflow.
			var workOnProject = new WorkOnProject(devicesService, projectService, projectInformationService, classicFrameHost, onlineService, firmwareLoader, mainWindow, systemEngine, workflowBeforeProjectIsOpen);
		    mainWindowModel.WorkOnProject = workOnProject;


			// The three creators below get AddDefaultFieldsToProject as a callback, so every new
			// project receives the default custom fields.
			var customFields = new CustomFields(projectInformationService, SpecialPaths.CustomFieldsConfigFile);
			var createNewProject = new CreateNewProject(workflowBeforeProjectIsOpen, duplicator, projectService, customFields.AddDefaultFieldsToProject, workOnProject);
            var createNewProjectFromExisting = new CreateNewProjectFromExisting(workflowBeforeProjectIsOpen, duplicator, projectService, customFields.AddDefaultFieldsToProject, workOnProject);
            var createNewStandardProject = new CreateStandardProject(workflowBeforeProjectIsOpen, duplicator, projectService, customFields.AddDefaultFieldsToProject, workOnProject, devicesService);

			var startWorkflow = new StartWorkflow(workflowBeforeProjectIsOpen);
			workflowChain.Add(startWorkflow, mainFrame, AllWorkflows.Start);

			var preferredImplementation = new PreferredImplementation(projectService, whereAreTheProjects, SpecialPaths.RootPath, createNewProjectFromExisting, languagesService);
			workflowChain.Add(preferredImplementation, mainFrame, AllWorkflows.PreferredImplementation);

			var createMachineFromApplication = new CreateMachineFromApplication(projectService, whereAreTheProjects, createNewProjectFromExisting);
			workflowChain.Add(createMachineFromApplication, mainFrame, AllWorkflows.CreateFromApplication);

			var openOrCreateFromExistingMachine = new OpenOrCreateFromExistingMachine(whereAreTheProjects, projectService, createNewProjectFromExisting, specialPaths);
			workflowChain.Add(openOrCreateFromExistingMachine, mainFrame, AllWorkflows.CreateFromExisting);

			var startControl = new GardeNor.Frame.Plugin.Controls.OpenOrCreateProject.StartControl {Controller = workflowBeforeProjectIsOpen};
            // OpenReadonlyProject wraps an OpenProject together with createNewProjectFromExisting,
            // and it is shared by LastUsedProjects and the OpenExisting workflow.
            var openReadOnlyProject = new OpenReadonlyProject(new OpenProject(workflowBeforeProjectIsOpen, projectService, workOnProject), createNewProjectFromExisting);
			var workflow = new LastUsedProjects(workflowBeforeProjectIsOpen, whereAreTheProjects, projectService, startControl, openReadOnlyProject);
			workflowChain.Add(workflow, mainFrame, AllWorkflows.OpenLastUsed);

			// Same class as the CreateFromExisting workflow, but given openReadOnlyProject instead
			// of createNewProjectFromExisting, and registered under OpenExisting.
			var openOrCreate = new OpenOrCreateFromExistingMachine(whereAreTheProjects, projectService, openReadOnlyProject, specialPaths);
			workflowChain.Add(openOrCreate, mainFrame, AllWorkflows.OpenExisting);

			var createNewMachine = new CreateNewMachine(startControl);
			workflowChain.Add(createNewMachine, mainFrame, AllWorkflows.CreateNewMachine);

			var toggleClassic = new ToggleClassic(workflowBeforeProjectIsOpen, projectService, workOnProject);
            // The frame host calls the composed toggle's CallInShow and CallInHide when the
            // classic view is shown or hidden.
            var composedToggleClassic = new ComposedToggleClassic(toggleClassic, new ToggleForms(), mainWindow);
            classicFrameHost.SetCallInShow(composedToggleClassic.CallInShow);
            classicFrameHost.SetCallInHide(composedToggleClassic.CallInHide);
			// WorkOnProject is registered through a variable typed as IWorkflowItem.
			IWorkflowItem workOnProjectWorkflow = workOnProject;
			workflowChain.Add(workOnProjectWorkflow, mainFrame, AllWorkflows.WorkOnProject);

			var createFromEmpty = new CreateMachineFromEmpty(whereAreTheProjects, startControl, createNewProject);
			workflowChain.Add(createFromEmpty, mainFrame, AllWorkflows.CreateFromEmpty);

            var createStandardMachine = new CreateStandardMachine(startControl, createNewStandardProject);
            workflowChain.Add(createStandardMachine, mainFrame, AllWorkflows.CreateStandardMachine);

			// Assigned before MachineWorkflow and the Help items are added. The later Add calls go
			// to this same chain object.
			workflowBeforeProjectIsOpen.WorkflowChain = workflowChain;

            // Deferred until MachineWorkflow invokes it. Each call rebuilds the path, as RootPath
            // + firmware configuration folder + separator + DownLoadToMachine.xml, and uses a
            // fresh DownloadToMachine.
            Action startDownloadToMachine = () =>
            {
                string configPath = SpecialPaths.RootPath + Properties.Settings.Default.FirmwareConfigurationFolder + System.IO.Path.DirectorySeparatorChar +
                                    NameOfDownloadToMachineConfigurationFile;
                var downloadToMachine = new DownloadToMachine(externalApplicationService);
                downloadToMachine.StartDownloadApplication(configPath);
            };

			var machineWorkflow = new MachineWorkflow(startControl, whereAreTheProjects, projectService, devicesService, onlineService, specialPaths, firmwareLoader, startDownloadToMachine, systemEngine, classicFrameHost);
            // StartControl and MachineWorkflow reference each other, so the link is set after both
            // exist.
            startControl.MachineWorkflow = machineWorkflow;
			workflowChain.Add(machineWorkflow, mainFrame, AllWorkflows.MachineWorkflow);

            // The four Help workflows differ only in their HelpCategory and AllWorkflows key. All
            // of them share the learning-centre root, the start control and the project creator.
            workflowChain.Add(new Help(startControl, externalApplicationService, languagesService, Help.HelpCategory.QuickOverview, SpecialPaths.RootPath + ROOT_PATH_TO_LEARNINGCENTER, createNewProjectFromExisting), mainFrame, AllWorkflows.HelpQuickOverview);
            workflowChain.Add(new Help(startControl, externalApplicationService, languagesService, Help.HelpCategory.Examples, SpecialPaths.RootPath + ROOT_PATH_TO_LEARNINGCENTER, createNewProjectFromExisting), mainFrame, AllWorkflows.HelpExamples);
            workflowChain.Add(new Help(startControl, externalApplicationService, languagesService, Help.HelpCategory.ELearning, SpecialPaths.RootPath + ROOT_PATH_TO_LEARNINGCENTER, createNewProjectFromExisting), mainFrame, AllWorkflows.HelpELearning);
            workflowChain.Add(new Help(startControl, externalApplicationService, languagesService, Help.HelpCategory.TrainingManual, SpecialPaths.RootPath + ROOT_PATH_TO_LEARNINGCENTER, createNewProjectFromExisting), mainFrame, AllWorkflows.HelpTrainingManual);
		}
	}
}
