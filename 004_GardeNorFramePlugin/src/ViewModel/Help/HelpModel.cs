/*
 * Backs the help browser for one help category. It resolves a language-specific help folder under
 * the root path, fills an observable list of help entries from that folder's mapping, and lets the
 * view move into virtual directories, real folders and files. RefreshHelpInformation shows the top
 * level, ShowDocument moves down or opens an item, and OpenParentDirectory moves back up. These
 * three share the fields initialDirectory, initialVirtualDirectory and currentDirectory. Every
 * listing refills the same collection and then raises a HelpFiles change. The up button changes
 * only when UpdateUpButton runs or RefreshHelpInformation resets it, so ShowDocument alone leaves
 * it as it was.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using GardeNor.Frame.Plugin.Domain.MachineWorkflows;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.Help;
using static GardeNor.Frame.Plugin.Workflow.Help.Help;
using GardeNor.Frame.Plugin.Properties;
using GardeNor.Frame.Plugin.Logging;
using GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject;
using log4net;

namespace GardeNor.Frame.Plugin.ViewModel.Help
{
    public class HelpModel : INotifyPropertyChanged
    {
        #region Atributes

        /// <summary>
        /// Extensions are compared with == against FileInfo.Extension or Path.GetExtension, both of
        /// which include the leading dot, so the match is exact and case-sensitive: report.PDF is
        /// neither listed nor given an icon.
        /// </summary>
        private const string PROJECT_FILE_EXTENSION = ".project";
        private const string ADOBE_READER_EXTENSION = ".pdf";
        private const string BITMAP_EXTENSION = ".bmp";
        private const string JPG_EXTENSION = ".jpg";
        private const string MS_WORD_EXTENSION = ".doc";
        private const string MS_POWERPOINT_EXTENSION = ".ppt";
        private readonly IExternalApplicationService externalApplicationService;
        private readonly ILanguagesService languagesService;
        private readonly HelpCategory category;
        private readonly string rootpath;
        /// <summary>
        /// Holds the first real folder ShowDocument entered. While it is set, going up climbs
        /// parent folders until currentDirectory equals it again. Null means the view is not inside
        /// a real folder.
        /// </summary>
        private string initialDirectory;
        /// <summary>
        /// Holds the last virtual directory opened. Leaving the first real folder returns to this
        /// directory's children, and going up from those children returns to the top level.
        /// </summary>
        private IHelpFile initialVirtualDirectory;
        private ObservableCollection<IHelpFile> helpFiles;
        /// <summary>
        /// Full path of the folder on screen; OpenParentDirectory derives the parent from it.
        /// </summary>
        private string currentDirectory;
        private IHandleProjectSelection handleProjectSelection;
        private readonly CanBeBusy canBeBusy = new CanBeBusy();
        private bool upButtonEnabled;
        /// <summary>
        /// There is one Image per kind of entry, created once in the constructor and then assigned
        /// to entries by SetImage and GetFiles.
        /// </summary>
        private System.Windows.Controls.Image folderImage;
        private System.Windows.Controls.Image projectImage;
        private System.Windows.Controls.Image documentImage;
        private System.Windows.Controls.Image pictureImage;
        private readonly HelpFileSelectedDelegate theDelegate;
        #endregion

        #region Constructor

        public HelpModel(IExternalApplicationService externalApplicationService,
                         ILanguagesService languagesService,
                         HelpCategory category,
                         string rootpath,
                         IHandleProjectSelection handleProjectSelection)
        {
            this.externalApplicationService = externalApplicationService;
            this.languagesService = languagesService;
            this.category = category;
            this.rootpath = rootpath;
            this.handleProjectSelection = handleProjectSelection;
            initialDirectory = null;
            initialVirtualDirectory = null;
            helpFiles = new ObservableCollection<IHelpFile>();
            // A placeholder built from empty strings keeps SelectedHelpFile non-null before
            // anything is selected.
            SelectedHelpFile = new HelpFile(String.Empty, String.Empty, String.Empty, String.Empty, null);
            // SelectedHelpFile is an auto-property that raises no notification. A selection passed
            // to this delegate sets the property and raises the change itself.
            theDelegate = delegate(IHelpFile helpFile)
            {
                SelectedHelpFile = helpFile;
                OnPropertyChanged("SelectedHelpFile");
            };
            InitializeHelpFileIcons();
        }

        private void InitializeHelpFileIcons()
        {
            folderImage = new System.Windows.Controls.Image();
            BitmapImage folderImageSource = new BitmapImage();
            folderImageSource.BeginInit();
            // Pack URIs load each image from the plugin assembly's resources; EndInit starts the
            // load.
            folderImageSource.UriSource = new Uri("pack://application:,,,/GardeNor.Frame.Plugin;component/Resources/Images/helpfolder.png");
            folderImageSource.EndInit();
            folderImage.Source = folderImageSource;

            projectImage = new System.Windows.Controls.Image();
            BitmapImage projectImageSource = new BitmapImage();
            projectImageSource.BeginInit();
            projectImageSource.UriSource = new Uri("pack://application:,,,/GardeNor.Frame.Plugin;component/Resources/Images/Machines.PNG");
            projectImageSource.EndInit();
            projectImage.Source = projectImageSource;
            
            documentImage = new System.Windows.Controls.Image();
            BitmapImage docImageSource = new BitmapImage();
            docImageSource.BeginInit();
            docImageSource.UriSource = new Uri("pack://application:,,,/GardeNor.Frame.Plugin;component/Resources/Images/HelpDocument.PNG");
            docImageSource.EndInit();
            documentImage.Source = docImageSource;

            pictureImage = new System.Windows.Controls.Image();
            BitmapImage pictureImageSource = new BitmapImage();
            pictureImageSource.BeginInit();
            pictureImageSource.UriSource = new Uri("pack://application:,,,/GardeNor.Frame.Plugin;component/Resources/Images/HelpPicture.PNG");
            pictureImageSource.EndInit();
            pictureImage.Source = pictureImageSource;
        }
        #endregion
        #region Public Methods

        public void RefreshHelpInformation()
        {
            HelpInformation helpInformation = new HelpInformation();
            string helpFolder = GetHelpCategoryFolder(category);
            // Only for Examples does a refresh also set currentDirectory, to the category folder's
            // full path. For other categories currentDirectory keeps its last value.
            if (category == HelpCategory.Examples)
            {
                if (Directory.Exists(helpFolder))
                {
                    DirectoryInfo def = new DirectoryInfo(helpFolder);
                    this.currentDirectory = def.FullName;
                }
            }
            helpFiles.Clear();
            // GetHelpCategoryFolder returns an empty string when it finds no folder, and
            // Directory.Exists is false for that string, so the list is left empty.
            if (Directory.Exists(helpFolder))
            {
                helpInformation.ReadMapping(helpFolder);
                informationFromXML = helpInformation.GetMapping();

                foreach (IHelpFile hf in informationFromXML)
                {
                    SetImage(hf);
                    helpFiles.Add(hf);
                }
            }
            // Clearing initialDirectory returns navigation to the top level. A caller leaving a
            // virtual directory clears initialVirtualDirectory itself before calling this.
            initialDirectory = null;            
            OnPropertyChanged("HelpFiles");
            UpButtonEnabled = false;
        }

        private void GetFiles(string dir, string description)
        {
            helpFiles.Clear();
            DirectoryInfo di = new DirectoryInfo(dir);

            IHelpFile helpfile;
            foreach (FileInfo fi in di.GetFiles())
            {
                // Only files with one of the six extensions are listed. Files come first, then
                // every subdirectory, each added as a folder entry.
                if (null != fi.Directory && 
                   (fi.Extension == ADOBE_READER_EXTENSION ||
                    fi.Extension == MS_WORD_EXTENSION ||
                    fi.Extension == MS_POWERPOINT_EXTENSION ||
                    fi.Extension == PROJECT_FILE_EXTENSION ||
                    fi.Extension == BITMAP_EXTENSION ||
                    fi.Extension == JPG_EXTENSION))
                {
                    // Every entry gets the description of the folder that was opened, so that
                    // description carries down through all subfolders.
                    helpfile = new HelpFile(fi.Name, description, fi.Name, fi.FullName, null);
                    SetImage(helpfile);
                    helpFiles.Add(helpfile);
                }
            }

            foreach (DirectoryInfo fi in di.GetDirectories())
            {
                if (null != folderImage)
                {
                    helpfile = new HelpFile(fi.Name, description, fi.Name, fi.FullName, folderImage);
                    helpFiles.Add(helpfile);
                }
            }
            OnPropertyChanged("HelpFiles");
        }

        private void GetChildsOfVirtualDirectory(IHelpFile virtualDirectory)
        {
            // This local list shadows the field. GetAllChildHelpFiles fills it, and its entries
            // are then copied, with icons set, into the bound collection.
            List<IHelpFile> helpFiles = new List<IHelpFile>();
            this.helpFiles.Clear();              
            virtualDirectory.GetAllChildHelpFiles(helpFiles);

            foreach (IHelpFile hf in helpFiles)
            {
                SetImage(hf);
                this.helpFiles.Add(hf);
            }
            OnPropertyChanged("HelpFiles");
        }

        private void SetImage(IHelpFile helpFile)
        {
            // An icon that is already set, such as the one GetFiles gives folders, is kept.
            if ((null != helpFile) && (null == helpFile.HelpImage))
            {
                // Virtual directories and existing directories get the folder icon. An existing
                // file gets an icon by its extension. A path that does not exist, or a file with
                // any other extension, gets no icon.
                if (helpFile.IsVirtualDirectory() || (null != helpFile.FullPath && Directory.Exists(helpFile.FullPath)))
                {
                    helpFile.HelpImage = folderImage;
                }
                else if (null != helpFile.FullPath && File.Exists(helpFile.FullPath))
                {
                    var extension = Path.GetExtension(helpFile.FullPath);
                    if (extension == PROJECT_FILE_EXTENSION)
                    {
                        helpFile.HelpImage = projectImage;
                    }

                    if (extension == BITMAP_EXTENSION || extension == JPG_EXTENSION)
                    {
                        helpFile.HelpImage = pictureImage;
                    }

                    if (extension == ADOBE_READER_EXTENSION || extension == MS_WORD_EXTENSION || extension == MS_POWERPOINT_EXTENSION)
                    {
                        helpFile.HelpImage = documentImage;
                    }
                }
            }
        }

        public string GetHelpCategoryFolder(HelpCategory helpCategory)
        {
            string top = rootpath;
            string tempstring = rootpath;
            // Adds a separator only if rootpath lacks one. Both C:\Tools and C:\Tools\ give
            // C:\Tools\, then the HelpFolder setting, a separator and the category's subfolder
            // setting. A null rootpath makes EndsWith throw.
            string help = top + (tempstring.EndsWith(Path.DirectorySeparatorChar.ToString()) ? "" : Path.DirectorySeparatorChar.ToString())
                              + Settings.Default.HelpFolder + Path.DirectorySeparatorChar;

            // A category not handled here leaves the path ending at the help folder itself, after
            // its trailing separator.
            switch (helpCategory)
            {
                case HelpCategory.QuickOverview:
                    help += Settings.Default.HelpQuickOverviewFolder;
                    break;
                case HelpCategory.Examples:
                    help += Settings.Default.HelpExamplesFolder;
                    break;
                case HelpCategory.ELearning:
                    help += Settings.Default.HelpELearningFolder;
                    break;
                case HelpCategory.TrainingManual:
                    help += Settings.Default.HelpTrainingManual;
                    break;
            }

            string result = getInformationDirectory(help);
            return result;
        }

        private string getInformationDirectory(string folder)
        {
            if (languagesService == null)
            {
                Log.Error("Could not find help information directory for selected language, because Language Service was not defined yet.");
                return string.Empty;
            }

            // Tries the application language, or its default name if that language is unsupported,
            // and then English. The first directory from HelpSource that exists is returned;
            // otherwise an error is logged and an empty string is returned.
            String languageCode = languagesService.GetApplicationLanguageNameOrDefaultNameIfNotSupported();

            HelpSource helpSource = new HelpSource(folder);
            String helpDirectory = helpSource.GetHelpDirectory(languageCode);

            if (!String.IsNullOrEmpty(helpDirectory) && Directory.Exists(helpDirectory))
                return helpDirectory;

            helpDirectory = helpSource.GetHelpDirectory("en");

            if (!String.IsNullOrEmpty(helpDirectory) && Directory.Exists(helpDirectory))
                return helpDirectory;

            Log.Error(String.Format("Could not find help information directory for language {0}, nor for the default language {1}. Check HelpSource.xml.", languageCode, "en"));
            return String.Empty;
        }

        public void OpenParentDirectory()
        {
            // Inside the real folder tree, going up from the first folder entered leaves the tree.
            // It shows the children of the opened virtual directory or, if there is none, the top
            // level. From a deeper folder it moves to the parent folder.
            if (initialDirectory != null)
            {
                if (currentDirectory == initialDirectory)
                {
                    initialDirectory = null;
                    if (initialVirtualDirectory != null)
                    {
                        GetChildsOfVirtualDirectory(initialVirtualDirectory);
                    }
                    else
                    {
                        RefreshHelpInformation();
                    }
                }
                else
                {
                    string description = null;
                    // All entries of a GetFiles listing share one description, so the first
                    // entry's description is reused for the parent listing. An empty folder passes
                    // null.
                    if ((null != helpFiles) && (helpFiles.Count > 0) && (null != helpFiles[0]))
                    {
                        description = helpFiles[0].Description;
                    }
                    DirectoryInfo dir = Directory.GetParent(currentDirectory);
                    // At a drive root GetParent returns null, so the same folder is listed again.
                    if (dir != null) currentDirectory = dir.ToString();
                    GetFiles(currentDirectory, description);
                }
            }
            else
            {
                // Outside any real folder, going up from a virtual directory goes straight to the
                // top level, even from a nested one, because ShowDocument keeps only the last
                // virtual directory opened.
                if (initialVirtualDirectory != null)
                {
                    initialVirtualDirectory = null;
                    RefreshHelpInformation();
                }
            }
        }

        /// <summary>
        /// Going up is possible while inside a real folder or a virtual directory. At the top level
        /// both fields are null.
        /// </summary>
        public void UpdateUpButton()
        {
            if ((initialDirectory != null) || (initialVirtualDirectory != null))
            {
                UpButtonEnabled = true;
            }
            else
            {
                UpButtonEnabled = false;
            }
        }
        #endregion
        #region Handlers

        public void HandleProjectSelected(FileInfo path)
        {
            // A project file chosen from the help is handed to the project-selection handler, run
            // through canBeBusy.BeBusyWhile.
            canBeBusy.BeBusyWhile(() => handleProjectSelection.HandleProjectSelected(path));
        }
        #endregion
        #region Properties
        /// <summary>
        /// Returns the live ObservableCollection, which every listing clears and refills in place.
        /// </summary>
        public IList<IHelpFile> HelpFiles
        {
            get
            {
                return helpFiles;
            }
        }

        public bool UpButtonEnabled
        {
            get
            {
                return upButtonEnabled;
            }
            set
            {
                upButtonEnabled = value;
                OnPropertyChanged("UpButtonEnabled");
            }
        }

        public HelpFileSelectedDelegate Delegate
        {
            get
            {
                return theDelegate;
            }
        }

        public IHelpFile SelectedHelpFile { get; set; }

        #endregion

        #region NotifyPropertyChanged

        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Holds the last mapping read by RefreshHelpInformation; each refresh replaces it.
        /// </summary>
        private IList<IHelpFile> informationFromXML = new List<IHelpFile>();

        public void ShowDocument(IHelpFile helpFile)
        {
            // A virtual directory lists its children and becomes the target for going up; its path
            // is not checked.
            if (helpFile.IsVirtualDirectory())
            {
                initialVirtualDirectory = helpFile;
                GetChildsOfVirtualDirectory(helpFile);
            }
            else
            {
                // FullPath must not be null here, because the DirectoryInfo constructor throws
                // ArgumentNullException for null.
                DirectoryInfo di = new DirectoryInfo(helpFile.FullPath);
                if (di.Exists)
                {
                    // Only the first real folder entered from outside the tree is recorded. Deeper
                    // moves keep it as the point where going up leaves the tree.
                    if (initialDirectory == null)
                    {
                        initialDirectory = helpFile.FullPath;
                    }
                    currentDirectory = helpFile.FullPath;
                    GetFiles(helpFile.FullPath, helpFile.Description);
                }
                else
                {
                    FileInfo fi = new FileInfo(helpFile.FullPath);
                    if (fi.Exists)
                    {
                        // A file ending exactly in .project goes to project selection. Any other
                        // existing file goes to the external application service, whatever its
                        // extension. A path that exists as neither a folder nor a file does
                        // nothing.
                        if (fi.Extension.Equals(PROJECT_FILE_EXTENSION))
                            HandleProjectSelected(fi);
                        else
                            externalApplicationService.OpenExternalApplication(helpFile.FullPath);
                    }
                }
            }
        }
    }
}
