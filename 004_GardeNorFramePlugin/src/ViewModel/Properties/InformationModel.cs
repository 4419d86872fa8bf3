/*
 * Presents one project's descriptive information, images, custom fields and attached documents for
 * binding, and forwards edits and document actions to an IProjectInformation. That object comes
 * from a machine chosen in a list (through Delegate), from SetProjectInformation, or is rebuilt
 * from the primary project when the project service reports a change or after save-as. Almost
 * every displayed property reads through the single projectInformation field and returns an empty
 * value while it is null. After the field is replaced, RefreshProperties raises change
 * notifications for all of them. The constructor subscribes to project service events, which
 * Dispose removes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.CoDeSys.Properties;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject;

namespace GardeNor.Frame.Plugin.ViewModel.Properties
{
    public class InformationModel : INotifyPropertyChanged, IDisposable
    {
        private readonly IHandleProjectSelection handleProjectSelection;

        /// <summary>
        /// Chains to the two-argument constructor first, then overrides its flags: opening is
        /// allowed unless the handler is a CreateNewProject, creating only when it is one, and
        /// saving never.
        /// </summary>
        public InformationModel(IProjectService projectService, IProjectInformationService projectInformationService, IHandleProjectSelection handleProjectSelection)
            : this(projectService, projectInformationService)
        {
            this.handleProjectSelection = handleProjectSelection;
            // Readonly fields may be assigned again in a constructor; these values win because the
            // chained constructor has already run.
            canOpenProject = !(handleProjectSelection is CreateNewProject);
            canCreateProject = handleProjectSelection is CreateNewProject;
            canSaveProject = false;
        }

        private readonly Command command;
        public event PropertyChangedEventHandler PropertyChanged;
        private readonly ObservableCollection<CustomInformationField> infoCustomFields;

        private readonly IProjectInformationService projectInformationService;
        private readonly IProjectService projectService;

        private readonly MachineSelectedDelegate machineSelectedDelegate;

        /// <summary>
        /// One busy tracker is shared by OpenProject, CreateProject and AddImage (through Busy).
        /// </summary>
        private readonly CanBeBusy canBeBusy = new CanBeBusy();

        /// <summary>
        /// Null until a project is loaded. Getters fall back to empty values, but setters,
        /// ExternalFileReader, ReloadConfigurationImage and the attachment and image methods
        /// dereference it, so they need a loaded project.
        /// </summary>
        private IProjectInformation projectInformation;

        private readonly bool canOpenProject;
        private readonly bool canCreateProject;
        private readonly bool canSaveProject;

        public InformationModel(IProjectService projectService, IProjectInformationService projectInformationService)
        {
            this.projectService = projectService;
            this.projectInformationService = projectInformationService;

            // These subscriptions keep this model referenced by the project service until Dispose
            // removes them.
            projectService.PrimaryProjectChanged += projectService_PrimaryProjectChanged;
            projectService.DirtyChanged += projectService_DirtyChanged;

            // Defaults for the panel without a selection handler: only save-as is offered.
            this.canOpenProject = false;
            this.canCreateProject = false;
            this.canSaveProject = true;

            this.HasProjectImage = false;
            this.ProjectName = "";

            this.infoCustomFields = new ObservableCollection<CustomInformationField>();

            this.AttachedDocumentSelectedCommand = new AttachedDocumentSelectedCommand();

            this.CreateProjectCommand = new SimpleDelegateCommand(
                delegate { this.CreateProject(); });

            this.OpenProjectCommand = new SimpleDelegateCommand(
                delegate { this.OpenProject(); });

            this.SaveProjectAsCommand = new SimpleDelegateCommand(
                delegate { this.SaveProjectAs(); });

            // Lets the command report a selection change by document id, which
            // AttachedDocumentSelected resolves to a document.
            this.AttachedDocumentSelectedCommand.SetAttachedDocumentSelected = this.AttachedDocumentSelected;

            // Created once, so Delegate always hands out the same delegate instance.
            this.machineSelectedDelegate = this.machineSelected;

            this.command = new Command();
        }

        /// <summary>
        /// A dirty change may mean the file was written, so LastChanged is re-read from disk by the
        /// binding.
        /// </summary>
        private void projectService_DirtyChanged(IProject obj)
        {
            this.OnPropertyChanged("LastChanged");
        }

        /// <summary>
        /// Changes that leave no primary project are ignored, so the panel keeps showing the
        /// previous project.
        /// </summary>
        private void projectService_PrimaryProjectChanged(IProjectService obj)
        {
            if (this.projectService.HasPrimaryProject)
            {
                this.UpdateProjectInformation();
            }
        }

        /// <summary>
        /// A null machine clears the panel. Otherwise the name comes from the machine text, and the
        /// information is read from its project path. When that read yields null, empty Image
        /// controls are shown instead of images.
        /// </summary>
        private void machineSelected(Machine machine)
        {
            if (machine != null)
            {
                this.ProjectName = machine.Text;
                // Must run before the images are copied below, because they are taken from the
                // newly read information.
                this.ReadProjectInformation(machine.ProjectPath);
                this.ProjectDetailInformationPath = machine.ProjectDetailInformationPath;

                if (this.projectInformation != null)
                {
                    this.HasProjectImage = this.projectInformation.HasProjectImage;
                    this.ProjectImage = this.projectInformation.ProjectImage;
                    this.ConfigurationImage = this.projectInformation.ConfigurationImage;
                }
                else
                {
                    this.HasProjectImage = false;
                    this.ProjectImage = new System.Windows.Controls.Image();
                    this.ConfigurationImage = new System.Windows.Controls.Image();
                }
            }
            else
            {
                this.ProjectName = string.Empty;
                this.HasProjectImage = false;
                this.ProjectImage = new System.Windows.Controls.Image();
                this.ConfigurationImage = new System.Windows.Controls.Image();
                this.projectInformation = null;
                this.ProjectDetailInformationPath = null;
            }

            // Raised last so bindings re-read only after every field has its new value.
            RefreshProperties();
        }

        public SimpleDelegateCommand CreateProjectCommand { get; private set; }
        public SimpleDelegateCommand OpenProjectCommand { get; private set; }
        public SimpleDelegateCommand SaveProjectAsCommand { get; private set; }

        public bool HasProjectImage { get; private set; }
        /// <summary>
        /// Setting ProjectImage or ConfigurationImage raises no notification; callers raise it
        /// themselves.
        /// </summary>
        public System.Windows.Controls.Image ProjectImage { get; set; }
        public System.Windows.Controls.Image ConfigurationImage { get; set; }

        public ICommand DetailsCommand
        {
            get { return this.command; }
        }

        public MachineSelectedDelegate Delegate
        {
            get { return this.machineSelectedDelegate; }
        }

        public string ProjectName { get; private set; }

        /// <summary>
        /// Returns the text after the last backslash, e.g. "C:\Work\Line1.project" gives
        /// "Line1.project". Without a backslash LastIndexOf gives -1, so the whole string is
        /// returned.
        /// </summary>
        private string getProjectFileName(string pathAndFile)
        {
            if (string.IsNullOrEmpty(pathAndFile)) return string.Empty;
            return pathAndFile.Substring(pathAndFile.LastIndexOf(@"\") + 1);
        }


        public string ProjectPath
        {
            get { return (this.projectInformation != null) ? this.projectInformation.ProjectPath : string.Empty; }
        }

        /// <summary>
        /// Cuts the path at its last backslash, e.g. "C:\Work\Line1.project" gives "C:\Work". Used
        /// as the start folder for the file dialogs.
        /// </summary>
        public string ProjectDirectory
        {
            get
            {
                string pp = this.ProjectPath;
                if (pp.Equals(string.Empty)) return pp;
                return pp.Substring(0, pp.LastIndexOf(@"\"));
            }
        }

        /// <summary>
        /// Title, Author, Company, Index and Description share one pattern: the getter gives an
        /// empty string when no project is loaded, and the setter writes through to
        /// projectInformation and raises its own name.
        /// </summary>
        public string Title
        {
            get { return (this.projectInformation != null) ? this.projectInformation.Title : string.Empty; }
            set
            {
                this.projectInformation.Title = value;
                this.OnPropertyChanged("Title");
            }
        }

        public string Author
        {
            get { return (this.projectInformation != null) ? this.projectInformation.Author : string.Empty; }
            set
            {
                this.projectInformation.Author = value;
                this.OnPropertyChanged("Author");
            }
        }

        public string Company
        {
            get { return (this.projectInformation != null) ? this.projectInformation.Company : string.Empty; }
            set
            {
                this.projectInformation.Company = value;
                this.OnPropertyChanged("Company");
            }
        }

        public string Index
        {
            get { return (this.projectInformation != null) ? this.projectInformation.Index : string.Empty; }
            set
            {
                this.projectInformation.Index = value;
                this.OnPropertyChanged("Index");
            }
        }

        public string Description
        {
            get { return (this.projectInformation != null) ? this.projectInformation.Description : string.Empty; }
            set
            {
                this.projectInformation.Description = value;
                this.OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Calls AttachedDocuments() on every read, so lookups by id and the visibility flag query
        /// the information each time.
        /// </summary>
        public List<AttachedDocument> AttachedDocuments
        {
            get
            {
                return (this.projectInformation != null)
                    ? this.projectInformation.AttachedDocuments()
                    : new List<AttachedDocument>();
            }
        }


        public byte[] Picture
        {
            get { return (this.projectInformation != null) ? this.projectInformation.ProjectPicture : new byte[0]; }
        }

        /// <summary>
        /// Without a project a new empty list is returned on each read, so edits to it are not
        /// kept.
        /// </summary>
        public BindingList<CustomInformationField> CustomInformation
        {
            get
            {
                return (this.projectInformation != null) ? this.projectInformation.CustomInformation : new BindingList<CustomInformationField>();
            }
        }

        /// <summary>
        /// Rebuilds the same collection instance on every read, keeping only fields whose
        /// IsSelected holds true. CustomInformation_ListChanged raises this name so the filter is
        /// applied again after field edits.
        /// </summary>
        public ObservableCollection<CustomInformationField> InfoCustomFields
        {
            get
            {
                this.infoCustomFields.Clear();
                foreach (CustomInformationField field in this.CustomInformation)
                {
                    if (field.IsSelected.Value) this.infoCustomFields.Add(field);
                }
                return this.infoCustomFields;
            }
        }

        public IExternalFileReader ExternalFileReader
        {
            get { return this.projectInformation.GetExternalFileReader(); }
        }

        public FileInfo ProjectDetailInformationPath { get; set; }

        public bool HasDetailInformation
        {
            get { return (this.ProjectDetailInformationPath != null); }
        }

        /// <summary>
        /// Each Can* flag combines the constructor's choice with having a project path. For
        /// example, a two-argument model with a loaded project gives CanSaveProject true and
        /// CanOpenProject false.
        /// </summary>
        public bool CanOpenProject
        {
            get
            {
                return this.canOpenProject && this.ProjectPath != string.Empty;
            }
        }

        public bool CanCreateProject
        {
            get
            {
                return this.canCreateProject && this.ProjectPath != string.Empty;
            }
        }

        public bool CanSaveProject
        {
            get
            {
                return this.canSaveProject && this.ProjectPath != string.Empty;
            }
        }


        /// <summary>
        /// True when at least one attached document is selected; this getter never returns null.
        /// </summary>
        public bool? AreImportantantDocumentsVisible
        {
            get
            {
                bool selected = this.AttachedDocuments.Where(me => me.IsSelected == true).Any();
                return selected;
            }
        }

        public AttachedDocumentSelectedCommand AttachedDocumentSelectedCommand { get; set; }

        /// <summary>
        /// Re-reads only the configuration image, for when it changes without a new project being
        /// loaded.
        /// </summary>
        public void ReloadConfigurationImage()
        {
            this.ConfigurationImage = this.projectInformation.ConfigurationImage;
            this.OnPropertyChanged("ConfigurationImage");
        }

        /// <summary>
        /// The names must match the property names exactly, or WPF bindings will not update.
        /// </summary>
        private void RefreshProperties()
        {
            this.OnPropertyChanged("ProjectName");

            this.OnPropertyChanged("ProjectPath");
            this.OnPropertyChanged("ProjectDirectory");

            this.OnPropertyChanged("Title");
            this.OnPropertyChanged("Author");
            this.OnPropertyChanged("Company");
            this.OnPropertyChanged("Index");
            this.OnPropertyChanged("Description");
            this.OnPropertyChanged("HasProjectImage");
            this.OnPropertyChanged("ProjectImage");
            this.OnPropertyChanged("ConfigurationImage");
            this.OnPropertyChanged("AttachedDocuments");
            this.OnPropertyChanged("AreImportantantDocumentsVisible");
            this.OnPropertyChanged("InfoCustomFields");
            this.OnPropertyChanged("CanOpenProject");
            this.OnPropertyChanged("CanCreateProject");
            this.OnPropertyChanged("CanSaveProject");
            this.OnPropertyChanged("HasDetailInformation");
            this.OnPropertyChanged("LastChanged");
            this.OnPropertyChanged("CustomInformation");
        }

        /// <summary>
        /// Shows the wait cursor while the service reads the project information, then restores the
        /// default cursor.
        /// </summary>
        private void ReadProjectInformation(FileInfo projectPath)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            this.projectInformation = this.projectService.GetProjectInformation(projectPath);
            System.Windows.Input.Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// With information present, the name becomes the file name of its project path. When
        /// information is null, the name and images keep their previous values, and machineName is
        /// used only if the name is empty.
        /// </summary>
        public void SetProjectInformation(IProjectInformation information, string machineName)
        {
            this.projectInformation = information;

            if (projectInformation != null)
            {
                this.ProjectName = this.getProjectFileName(this.projectInformation.ProjectPath);
                this.HasProjectImage = this.projectInformation.HasProjectImage;
                this.ProjectImage = this.projectInformation.ProjectImage;
                this.ConfigurationImage = this.projectInformation.ConfigurationImage;
                // Keeps InfoCustomFields current when custom fields are edited.
                projectInformation.CustomInformation.ListChanged += this.CustomInformation_ListChanged;
            }

            if (this.ProjectName == string.Empty) this.ProjectName = machineName;

            RefreshProperties();
        }

        private void CustomInformation_ListChanged(object sender, ListChangedEventArgs e)
        {
            this.OnPropertyChanged("InfoCustomFields");
        }

        /// <summary>
        /// Both attachment-related names are raised because a deleted document may have been the
        /// only selected one.
        /// </summary>
        public void DeleteAttachedDocument(AttachedDocument documentToBeDeleted)
        {
            this.projectInformation.DeleteAttacedDocument(documentToBeDeleted);
            this.OnPropertyChanged("AttachedDocuments");
            this.OnPropertyChanged("AreImportantantDocumentsVisible");
        }

        public void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// The filter alternates localized descriptions and patterns separated by "|", giving PDF,
        /// DOC and all-files choices.
        /// </summary>
        public void AddAttachment()
        {
            string fileFilter = string.Format(
                "{0} (*.pdf)|*.pdf|{1} (*.doc)|*.doc|{2} (*.*)|*.*",
                new Loc("Properties:CustomerInformation_AddAttachedDocument_PdfFiles_txt").Text,
                new Loc("Properties:CustomerInformation_AddAttachedDocument_DocFiles_txt").Text,
                new Loc("Properties:CustomerInformation_AddAttachedDocument_AllFiles_txt").Text);

            // The dialog starts in the project folder; a null or empty result means nothing was
            // chosen.
            string retValue = this.ExternalFileReader.SelectExternalFile(new Loc("Properties:CustomerInformation_AddAttachedDocument_OpenFile_title").Text, fileFilter, ProjectDirectory);
            if (string.IsNullOrEmpty(retValue)) return;

            // Guid.Empty means the file was not added, so no refresh is raised.
            Guid guid = this.ExternalFileReader.AddExternalFileToFolder("Attachments", retValue);
            if (guid != Guid.Empty)
            {
                this.OnPropertyChanged("AttachedDocuments");
                this.OnPropertyChanged("AreImportantantDocumentsVisible");
            }
        }

        /// <summary>
        /// OpenProject and CreateProject both pass the project path to the selection handler inside
        /// the busy scope. The handler is set only by the three-argument constructor, which is also
        /// the only one that can enable these commands.
        /// </summary>
        private void OpenProject()
        {
            canBeBusy.BeBusyWhile(
                delegate { this.handleProjectSelection.HandleProjectSelected(new FileInfo(this.ProjectPath)); }
                );
        }

        private void CreateProject()
        {
            canBeBusy.BeBusyWhile(
                delegate
                { this.handleProjectSelection.HandleProjectSelected(new FileInfo(this.ProjectPath)); }
                );
        }

        /// <summary>
        /// After the dialog, the information is rebuilt from the primary project so the panel shows
        /// the saved copy. This requires a primary project to exist.
        /// </summary>
        public void SaveProjectAs()
        {
            // Open the CoDeSys "save As" dialog
            this.projectService.CallSaveAs();

            // Update the project information
            this.UpdateProjectInformation();
        }

        /// <summary>
        /// Returns the first document with that id, or null when none matches.
        /// </summary>
        public AttachedDocument AttachedDocument(int documentid)
        {
            return this.AttachedDocuments.Where(me => me.DocumentId.Equals(documentid)).FirstOrDefault();
        }

        /// <summary>
        /// Unknown ids are ignored.
        /// </summary>
        public void AttachedDocumentSelected(int documentid, bool isSelected)
        {
            AttachedDocument document = this.AttachedDocument(documentid);
            if (document != null)
            {
                this.SetAttachedDocumentSelected(document, isSelected);
            }
        }

        /// <summary>
        /// Stores the selection through projectInformation and also sets it on the given instance,
        /// then raises both names so the visibility flag is recomputed.
        /// </summary>
        public void SetAttachedDocumentSelected(AttachedDocument document, bool isSelected)
        {
            this.projectInformation.SetSelected(document, isSelected);

            document.IsSelected = isSelected;
            this.OnPropertyChanged("AttachedDocuments");
            this.OnPropertyChanged("AreImportantantDocumentsVisible");
        }

        /// <summary>
        /// Afterwards the image and flag are read back from projectInformation, so the panel shows
        /// whatever picture the selection left in place.
        /// </summary>
        public void AddImage()
        {
            Busy.BeBusyWhile(() =>
            {
                this.projectInformation.LetUserSelectNewProjectPicture(new Loc("Properties:CustomerImage_AddCustomerImage_OpenFile_title").Text, PictureHandling.jpgFilter, ProjectDirectory);
                this.ProjectImage = projectInformation.ProjectImage;
                this.HasProjectImage = projectInformation.HasProjectImage;
                this.OnPropertyChanged("HasProjectImage");
                this.OnPropertyChanged("ProjectImage");
            });
        }

        /// <summary>
        /// Wraps the primary project in a new ProjectInformation; its name is the fallback when no
        /// file name can be taken from the path.
        /// </summary>
        private void UpdateProjectInformation()
        {
            this.SetProjectInformation(
                new ProjectInformation(this.projectService.PrimaryProject, this.projectInformationService),
                this.projectService.PrimaryProject.Name);
        }

        /// <summary>
        /// Unknown ids are ignored; otherwise the reader opens the document's node.
        /// </summary>
        public void OpenAttachedDocument(int documentid)
        {
            AttachedDocument document = this.AttachedDocument(documentid);
            if (document != null)
            {
                this.ExternalFileReader.OpenExternalFile(document.StructuredViewNode);
            }
        }

        public CanBeBusy Busy
        {
            get
            {
                return canBeBusy;
            }
        }

        /// <summary>
        /// Gives DateTime.MinValue when there is no path or the file is missing; otherwise the
        /// file's last write time in local time.
        /// </summary>
        public DateTime LastChanged
        {
            get
            {
                if (string.IsNullOrEmpty(ProjectPath)) return DateTime.MinValue;
                FileInfo fi = new FileInfo(ProjectPath);
                if (!fi.Exists) return DateTime.MinValue;
                return fi.LastWriteTime;
            }
        }
        /// <summary>
        /// Uses the same id lookup as AttachedDocument and writes that document's content to
        /// filename; unknown ids do nothing.
        /// </summary>
        public void SaveAsAttachedDocument(int documentid, string filename)
        {
            {
                AttachedDocument document = this.AttachedDocuments.Where(me => me.DocumentId.Equals(documentid)).FirstOrDefault();
                if (document != null)
                {
                    this.ExternalFileReader.SaveExternalFile(document.StructuredViewNode, filename);
                }
            }
        }

        /// <summary>
        /// Reads the image and flag back after removal so the panel matches the stored state.
        /// </summary>
        public void RemoveCustomerImage()
        {
            this.projectInformation.RemoveProjectImage();
            this.ProjectImage = projectInformation.ProjectImage;
            this.HasProjectImage = projectInformation.HasProjectImage;
            this.OnPropertyChanged("HasProjectImage");
            this.OnPropertyChanged("ProjectImage");
        }

        /// <summary>
        /// Backs DetailsCommand: it is always executable and does nothing. CanExecuteChanged drops
        /// subscribers because that state never changes.
        /// </summary>
        class Command : ICommand
        {
            public event System.EventHandler CanExecuteChanged
            {
                add { }
                remove { }
            }

            public void Execute(object parameter)
            {
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }
        }

        /// <summary>
        /// Removes both project service subscriptions made in the constructor; any ListChanged
        /// subscription stays in place.
        /// </summary>
        public void Dispose()
        {
            this.projectService.PrimaryProjectChanged -= projectService_PrimaryProjectChanged;
            this.projectService.DirtyChanged -= projectService_DirtyChanged;
        }
    }
}
