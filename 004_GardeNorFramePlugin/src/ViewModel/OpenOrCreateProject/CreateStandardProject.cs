/*
 * Drives the wizard step that creates a new project. The constructor builds the device list and
 * the language list, then preselects the device and language stored in
 * StandardProjectWizardOptions, falling back to the first entry of each. The SelectedDevice and
 * SelectedLanguage setters write each choice back to StandardProjectWizardOptions, so the next
 * wizard run starts from it, and a device choice also fills DeviceName with a valid identifier.
 * ProjectCreationPossible gates creation on the typed names. HandleProjectSelected then creates
 * the project, adds the chosen device, a first POU in the chosen language and the standard
 * library, and passes the project to the post-creation step before calling SwitchToWorkOnProject.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.Workflow;
using GardeNor.Frame.Plugin.Workflow.OpenOrCreateProject;

namespace GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject
{
    public class CreateStandardProject : HandleProjectBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Callback given every successfully created project, after the normal cursor is restored
        /// and before SwitchToWorkOnProject runs.
        /// </summary>
        private readonly Action<IProject> postCreationStep;

        private readonly IProjectDuplicator projectDuplicator;

        private readonly IProjectService projectService;

        private readonly IDevicesService devicesService;

        /// <summary>
        /// Flat copy of the device selection tree, filled once in the constructor; entries may be
        /// plain base nodes, for which no device is ever added to the project.
        /// </summary>
        private ObservableCollection<IDeviceSelectionTreeBaseNode> controllersList;

        private IDeviceSelectionTreeBaseNode _selectedDevice;

        private ObservableCollection<ImplementationObjectInfo> languagesList;
        private ImplementationObjectInfo _selectedLanguage;

        /// <summary>
        /// The default comes from a localized text set at the end of the constructor; the value is
        /// trimmed and checked as an identifier only where it is used.
        /// </summary>
        private string selectedPOUName;

        private string selectedDeviceName;

        public CreateStandardProject(IWorkflowBeforeProjectIsOpen workflowBeforeProjectIsOpen,
            IProjectDuplicator projectDuplicator,
            IProjectService projectService,
            Action<IProject> postCreationStep,
            IWorkOnProject workOnProject,
            IDevicesService devicesService)
            : base(workflowBeforeProjectIsOpen, workOnProject)
        {
            this.projectDuplicator = projectDuplicator;
            this.projectService = projectService;
            this.postCreationStep = postCreationStep;
            this.devicesService = devicesService;

            // Initialize the observable collection and let the device service fill it.
            controllersList = new ObservableCollection<IDeviceSelectionTreeBaseNode>();

            var deviceSelectionTreeModel = new DeviceSelectionTreeModel(devicesService);
            var devicesTree = deviceSelectionTreeModel.GetDeviceSelectionTreeStructure(true,JaldeMex.M_SolutionDesigner.Common.Helper.IsVijeoDesignerInstalled, true);
            // The tree is built once, and CopyDevicesToList puts its nodes into controllersList,
            // which is exposed through ControllersList.
            devicesTree.CopyDevicesToList(controllersList);
            
            // Select device in device selection list
            SelectedDevice = devicesTree.SearchDevice(StandardProjectWizardOptions.DeviceId,StandardProjectWizardOptions.DeviceType);

            // SearchDevice is given the stored DeviceId and DeviceType before any assignment,
            // because the SelectedDevice setter overwrites them; when no stored device is found,
            // the first list entry is used and, if it carries a MetaDevice, becomes the new stored
            // choice.
            if (SelectedDevice == null && controllersList.Count > 0)
            {
                SelectedDevice = controllersList[0];
            }

            // Must run before the language search below, which iterates languagesList and would
            // fail on a null collection.
            FillLanguagesList();

            // Select the language in languages list
            SelectedLanguage = SearchRecentlySelectedLanguage(languagesList);

            // Target language is not recently selected
            if ((SelectedLanguage == null) && (languagesList.Count > 0))
            {
                // Assigning through the setter also stores this language's guid as the remembered
                // choice.
                SelectedLanguage = languagesList[0];
            }

            // Set last so the default POU name is in place whatever device was chosen; DeviceName,
            // by contrast, is filled by the SelectedDevice setter above.
            selectedPOUName = new Loc("Project:CreateStandardProject_DefaultPOUName_tbo").Text;
        }

        /// <summary>
        /// The path argument is not read; the target path comes from the duplicator, and a null
        /// result leaves the project, cursor and view unchanged.
        /// </summary>
        public override void HandleProjectSelected(FileInfo path)
        {
            var newProjectPath = projectDuplicator.GetNewProjectPath(false);

            if (newProjectPath != null)
            {
                // The wait cursor covers project creation and device setup; the finally block clears
                // the override again even if creation throws.
                Mouse.OverrideCursor = Cursors.Wait;

                IProject project;

                try
                {
                    // Create a project
                    project = projectService.CreateProject(newProjectPath);

                    if (project != null)
                    {
                        projectService.ActivateDownloadInformationFilesOption();
                        
                        /*
                         * check if there is a device selected in the device selection tree
                         */
                        if ((_selectedDevice != null) && (_selectedDevice is IDeviceSelectionTreeNode))
                        {
                            // Only a node that is an IDeviceSelectionTreeNode gets here; the name
                            // is trimmed the same way ProjectCreationPossible trims it when
                            // validating.
                            string userDeviceName = DeviceName.Trim();
                            
                            var masterDevice = project.AddNewTopLevelDevice(((IDeviceSelectionTreeNode) _selectedDevice).MetaDevice, userDeviceName);

                            // A POU is added only for a controller with a selected language; for
                            // HMI and other devices the project holds just the device.
                            if ((masterDevice != null) && (_selectedLanguage != null) && IsControllerDevice(_selectedDevice))
                            {
                                string userPOUName = POUName.Trim();

                                // Insert the pou when master device has been successfully added
                                if (masterDevice.AddNewPOU(userPOUName, _selectedLanguage.ObjectGuid) != Guid.Empty)
                                {
                                    // Add the default library into the device
                                    Guid applicationObject = masterDevice.ApplicationObjectGuid;
                                    
                                    // The standard library goes into the device's application
                                    // object, and only after the POU was created, which a
                                    // non-empty guid signals; a failed library add only warns, and
                                    // the project is still passed on.
                                    if (!project.AddStandardLibrary(applicationObject))
                                    {
                                        UserMessage.PromptWarning(string.Format(
                                            new Loc("Project:CreateStandardProject_NoStandardLibrary_txt").Text));
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }

                // Runs after the finally block, so the normal cursor is back before the callback
                // and the switch; an exception from creation skips both.
                if (project != null)
                {
                    postCreationStep(project);

                    SwitchToWorkOnProject(newProjectPath);
                }
            }
        }

        public string DeviceName
        {
            get { return selectedDeviceName; }
            set
            {
                selectedDeviceName = value;
                // Announced so bindings pick up the name the SelectedDevice setter fills in.
                NotifyPropertyChanged("DeviceName");
            }
        }

        public string POUName
        {
            get { return selectedPOUName; }
            // Unlike DeviceName, this setter raises no PropertyChanged, so a change made in code
            // is not announced to bindings.
            set { selectedPOUName = value; }
        }

        public bool ProjectCreationPossible
        {
            get
            {
                // Names are trimmed before the identifier check, matching how
                // HandleProjectSelected uses them; for example " Ctrl " is checked as "Ctrl".
                if (DeviceName == null)
                {
                    return false;
                }
                string userDeviceName = DeviceName.Trim();
                if (!DeviceObjectHelper.IsIdentifier(userDeviceName))
                {
                    return false;
                }

                // The POU name matters only for controllers, since only they get a POU in
                // HandleProjectSelected.
                if (SelectedDeviceIsController)
                {
                    // Only relevant for creating controllers (POUs aren't created for HMI devices)

                    string userPOUName = POUName.Trim();
                    if (!DeviceObjectHelper.IsIdentifier(userPOUName))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public ObservableCollection<ImplementationObjectInfo> LanguagesList
        {
            get { return languagesList; }
        }

        public IDeviceSelectionTreeBaseNode SelectedDevice
        {
            get { return _selectedDevice; }
            set
            {
                // The field is always stored, but only a tree node with a MetaDevice updates the
                // stored options, raises change notifications and refills DeviceName; any other
                // node changes the selection without notification.
                _selectedDevice = value;

                if ((_selectedDevice != null) && (_selectedDevice is IDeviceSelectionTreeNode))
                {
                    var deviceSelectionTreeNode = _selectedDevice as IDeviceSelectionTreeNode;
                    if (deviceSelectionTreeNode.MetaDevice != null)
                    {
                        StandardProjectWizardOptions.DeviceId = deviceSelectionTreeNode.MetaDevice.DeviceId;
                        StandardProjectWizardOptions.DeviceType = deviceSelectionTreeNode.MetaDevice.Type;
                        NotifyPropertyChanged("SelectedDevice");
                        // Both flags are computed from SelectedDevice, so they are announced
                        // together with it.
                        NotifyPropertyChanged("SelectedDeviceIsController");
                        NotifyPropertyChanged("SelectedDeviceIsHMI");

                        // DefaultInstanceName takes precedence over OriginalDeviceName; if both
                        // are null, the previous DeviceName stays.
                        if (deviceSelectionTreeNode.MetaDevice.DefaultInstanceName != null)
                        {
                            DeviceName = MakeValidDeviceName(deviceSelectionTreeNode.MetaDevice.DefaultInstanceName);
                        }
                        else if (deviceSelectionTreeNode.MetaDevice.OriginalDeviceName != null)
                        {
                            DeviceName = MakeValidDeviceName(deviceSelectionTreeNode.MetaDevice.OriginalDeviceName);
                        }
                    }
                }
            }
        }

        public ObservableCollection<IDeviceSelectionTreeBaseNode> ControllersList
        {
            get { return controllersList; }
        }

        public ImplementationObjectInfo SelectedLanguage
        {
            get
            {
                return _selectedLanguage;
            }
            set
            {
                _selectedLanguage = value;

                if (_selectedLanguage != null)
                {
                    // Remembered so SearchRecentlySelectedLanguage can preselect it in a later
                    // run; no change notification is raised.
                    StandardProjectWizardOptions.ImplementationObjectFactory = _selectedLanguage.ObjectGuid;
                }
            }
        }

        public bool SelectedDeviceIsController
        {
            get { return IsControllerDevice(SelectedDevice); }
        }

        public bool SelectedDeviceIsHMI
        {
            get { return IsHMIDevice(SelectedDevice); }
        }

        /// <summary>
        /// Entries with an empty guid or no name are skipped, so the list may end up empty; the
        /// constructor then leaves SelectedLanguage null and HandleProjectSelected adds no POU.
        /// </summary>
        private void FillLanguagesList()
        {
            // Create an observable collection and let the service fill it.
            languagesList = new ObservableCollection<ImplementationObjectInfo>();

            var availableGuids = POUServices.GetAvailableImplementationLanguages();
            foreach (var guid in availableGuids)
            {
                if (guid != Guid.Empty)
                {
                    string implementationObjectName = POUServices.GetImplementationLanguageName(guid);
                    if (!string.IsNullOrEmpty(implementationObjectName))
                    {
                        ImplementationObjectInfo implementationObject = new ImplementationObjectInfo(guid,
                            implementationObjectName);
                        languagesList.Add(implementationObject);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first entry whose ObjectGuid equals the stored ImplementationObjectFactory,
        /// or null when none matches or the list is empty.
        /// </summary>
        private ImplementationObjectInfo SearchRecentlySelectedLanguage(ObservableCollection<ImplementationObjectInfo> languagesList)
        {
            foreach (var language in languagesList)
            {
                Guid previouslyUsedLanguageGuid = StandardProjectWizardOptions.ImplementationObjectFactory;

                if (language.ObjectGuid == previouslyUsedLanguageGuid)
                {
                    return language;
                }
            }

            return null;
        }

        /// <summary>
        /// False for plain base nodes, for nodes without a MetaDevice, or when no devicesService
        /// was passed; IsHMIDevice follows the same rules, so a node may be neither.
        /// </summary>
        private bool IsControllerDevice(IDeviceSelectionTreeBaseNode device)
        {
            bool isControllerDevice = false;

            if ((device is IDeviceSelectionTreeNode) && (devicesService != null))
            {
                var deviceNode = device as IDeviceSelectionTreeNode;
                if (deviceNode.MetaDevice != null)
                {
                    isControllerDevice = deviceNode.MetaDevice.IsControllerDevice;
                }
            }

            return isControllerDevice;
        }

        private bool IsHMIDevice(IDeviceSelectionTreeBaseNode device)
        {
            bool isHMIDevice = false;

            if ((device is IDeviceSelectionTreeNode) && (devicesService != null))
            {
                var deviceNode = device as IDeviceSelectionTreeNode;
                if (deviceNode.MetaDevice != null)
                {
                    isHMIDevice = deviceNode.MetaDevice.IsHMIDevice;
                }
            }

            return isHMIDevice;
        }

        /// <summary>
        /// Trims the template and replaces it with DeviceObjectHelper.BuildIecIdentifier only when
        /// it is not already an identifier, so a valid name keeps its exact text.
        /// </summary>
        private string MakeValidDeviceName(string templateName)
        {
            var deviceName = templateName.Trim();

            // check if device name is an valid IEC identifier
            if (!DeviceObjectHelper.IsIdentifier(deviceName))
            {
                deviceName = DeviceObjectHelper.BuildIecIdentifier(deviceName);
            }

            return deviceName;
        }

        #region Event member

        /// <summary>
        /// Raises PropertyChanged only when there are subscribers; the string must match the
        /// property name bindings listen to.
        /// </summary>
        protected void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
