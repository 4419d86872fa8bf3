/*
 * Backs the main window. It forwards save, save-as, archive, about and help commands to injected
 * services, and at startup it either opens the initial project or shows the home page. It exposes
 * whether a primary project is loaded through PropertyChanged, keeping that flag current from the
 * project service's primary-project-changed event. After a project is opened at startup, a
 * one-second dispatcher timer switches to the programming workflow through workOnProject, which
 * must be set through WorkOnProject before that timer fires.
 */
using System;
using System.ComponentModel;
using GardeNor.Frame.Plugin.Workflow;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.CoDeSys;
using System.IO;
using GardeNor.Frame.Plugin.Util;
using GardeNor.Frame.Plugin.ViewModel;
using GardeNor.Frame.Plugin.Domain.Help;
using GardeNor.Frame.Plugin.Classic;
using GardeNor.Frame.Plugin.Workflow.OpenOrCreateProject;
using System.Windows.Threading;

namespace GardeNor.Frame.Plugin
{
    public class MainWindowModel : INotifyPropertyChanged
    {
        #region Constants
        /// <summary>
        /// Appended directly to SpecialPaths.RootPath with no separator, so the root path must
        /// already end with one.
        /// </summary>
        private const string ROOT_PATH_TO_LINKFILE = "NewGUI";
        #endregion Constants

        #region Members
        private readonly CanBeBusy busy = new CanBeBusy();
        private readonly IClassicFrameHost classicFrameHost;
        private readonly IHelpService helpService;
        private readonly IProjectSaver projectSaver;
        private readonly IWorkflowBeforeProjectIsOpen workflow;
        private IWorkOnProject workOnProject;
        private readonly IProjectService projectService;
        private readonly ISystemEngine systemEngine;

        private bool primaryProjectLoaded;
        private DispatcherTimer frameSwitchDelayTimer;

        /// <summary>
        /// Filled once in the constructor from the link file and read by OpenHelpLink.
        /// </summary>
        private HelpLinks helpLinks;
        #endregion Members

        #region  Properties
        public IWorkOnProject WorkOnProject
        {
            set { workOnProject = value; }
        }

        public CanBeBusy Busy
        {
            get
            {
                return busy;
            }
        }

        /// <summary>
        /// The private setter raises PropertyChanged on every assignment, even when the value does
        /// not change.
        /// </summary>
        public bool PrimaryProjectLoaded
        {
            get { return primaryProjectLoaded; }
            private set
            {
                primaryProjectLoaded = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("PrimaryProjectLoaded"));
                }
            }
        }
        #endregion Properties

        /// <summary>
        /// Subscribes to PrimaryProjectChanged and loads the help links eagerly, so a missing or
        /// unreadable link file affects construction.
        /// </summary>
        public MainWindowModel(IClassicFrameHost classicFrameHost, IProjectSaver projectSaver, IHelpService helpService, IWorkflowBeforeProjectIsOpen workflow, IProjectService projectService, ISystemEngine systemEngine)
        {
            this.classicFrameHost = classicFrameHost;
            this.projectSaver = projectSaver;
            this.helpService = helpService;
            this.workflow = workflow;
            this.projectService = projectService;
            this.systemEngine= systemEngine;
            projectService.PrimaryProjectChanged += new Action<IProjectService>(projectService_PrimaryProjectChanged);

            helpLinks = new HelpLinks();
            helpLinks.ReadLinks(SpecialPaths.RootPath + ROOT_PATH_TO_LINKFILE);
        }

        public void SaveCurrentProject()
        {
            projectSaver.Save();
        }

        /// <summary>
        /// Open editors are saved before the close is attempted. workflow.Cleanup is attached to
        /// BeforeClosingPrimaryProject only for the duration of this close and is removed in the
        /// finally block even if closing throws. Removal with a new delegate works because
        /// delegates compare equal by target and method.
        /// </summary>
        public void ShowHome()
        {
            systemEngine.SaveAllEditors();
            projectService.BeforeClosingPrimaryProject += new Action(workflow.Cleanup);
            try
            {
                bool primaryProjectSucessfulyClosed = projectService.ClosePrimaryProject();
                if (primaryProjectSucessfulyClosed)
                {
                    workflow.ShowStart();
                }
                else
                {
                    if (!workflow.IsAnyWorkflowActive)
                    {
                        workflow.WorkOnProject();
                    }
                }
            }
            finally
            {
                projectService.BeforeClosingPrimaryProject -= new Action(workflow.Cleanup);
            }
        }

        public void ShowAbout()
        {
            helpService.ShowAbout();
        }

        public void ShowIXMETORHelp()
        {
            helpService.ShowIXMETORHelp();
        }

        /// <summary>
        /// When an initial path exists, it is opened first. Whether that open succeeded or not,
        /// HasPrimaryProject alone then decides between working on the project and showing the home
        /// page.
        /// </summary>
        public void WorkOnInitialProjectOrShowHome()
        {
            if (projectService.GetInitialProjectPath() != null)
            {
                FileInfo primaryProjectFile = new FileInfo(projectService.GetInitialProjectPath());
                projectService.OpenAsPrimaryProjectViaCommand(primaryProjectFile, false);
            }
            if (projectService.HasPrimaryProject)
            {
                workflow.WorkOnProject();

                // The switch to the programming workflow is delayed by one second on the
                // dispatcher thread instead of being done at once.
                frameSwitchDelayTimer = new DispatcherTimer();
                frameSwitchDelayTimer.Tick += new EventHandler(frameSwitchDelayTimer_Tick);
                frameSwitchDelayTimer.Interval = new TimeSpan(0, 0, 0, 1); // 1 sec
                frameSwitchDelayTimer.Start();

            }
            else
            {
                ShowHome();
            }
        }

        /// <summary>
        /// Stops and discards the timer so the switch happens exactly once. workOnProject must be
        /// set by then, otherwise this call fails on null.
        /// </summary>
        private void frameSwitchDelayTimer_Tick(object sender, EventArgs e)
        {
            frameSwitchDelayTimer.Stop();
            frameSwitchDelayTimer = null;
            workOnProject.SwitchTo(AllWorkflows.Programming);
        }

        public bool TryToCloseClassicFrame()
        {
            return classicFrameHost.TryToCloseClassicFrame();
        }

        /// <summary>
        /// Mirrors the service's state into the bindable flag on every primary-project change.
        /// </summary>
        private void projectService_PrimaryProjectChanged(IProjectService obj)
        {
            PrimaryProjectLoaded = obj.HasPrimaryProject;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        public void SaveCurrentProjectAs()
        {
            projectService.CallSaveAs();
        }

        public void SaveSendCurrentProjectAsArchive()
        {
            projectService.CallSaveSendProjectAsArchive();
        }

        /// <summary>
        /// Only links that name an existing directory are opened. An unknown title, whose link is
        /// null, or a link to anything other than an existing directory does nothing.
        /// </summary>
        public void OpenHelpLink(string title)
        {
            string link = helpLinks.GetLink(title);
            if (link != null && Directory.Exists(link))
            {
                ProcessStarter.ShellExecute(link);
            }
        }

    }
}
