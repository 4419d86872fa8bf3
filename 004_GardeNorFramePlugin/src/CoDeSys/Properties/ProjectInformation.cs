/*
 * Holds a project's descriptive fields in memory, loads them once from the project-information
 * service at construction, and writes each change back through that service when a setter runs.
 * Pictures come from the same service, and the machine layout is re-read each time its image is
 * requested. Attached documents are the non-folder children of the structured view's attachments
 * folder. Their selection flag is a property on each object, and deleting one also removes
 * embedded file objects that match it. The two static factories build placeholder instances with
 * no project or service behind them.
 */
namespace GardeNor.Frame.Plugin.CoDeSys.Properties
{
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;

    using _3S.CoDeSys.Core;
    using _3S.CoDeSys.Core.External;
    using _3S.CoDeSys.Core.Objects;
    using _3S.CoDeSys.ExternalFileObject;
    using _3S.CoDeSys.ProjectInfoObject;

    using GardeNor.Frame.Plugin.Domain;
    using GardeNor.Frame.Plugin.Domain.Properties;
    using GardeNor.Frame.Plugin.Localisation;
    using IProject = GardeNor.Frame.Plugin.Domain.IProject;

    public class ProjectInformation : IProjectInformation
    {
        /// <summary>
        /// Name of the structured-view folder whose direct children are listed as attached
        /// documents.
        /// </summary>
        public const string FOLDER_NAME_ATTACHMENTS = "Attachments";

        /// <summary>
        /// Keys for the standard fields, used both to read the project info object and to write
        /// through SetProjectInformation, so changing one changes where that value is stored.
        /// </summary>
        public const string PROPERTY_AUTHOR   = "Author";
        public const string PROPERTY_COMPANY  = "Company";
        public const string PROPERTY_DESCRIPTION = "Description";
        public const string PROPERTY_INDEX    = "Index";
        public const string PROPERTY_TITLE    = "Title";

        /// <summary>
        /// Captured once at construction, so adding or deleting attachments afterwards does not
        /// change it.
        /// </summary>
        private readonly bool hasInfoDocuments;
        private readonly IProject project;
        private readonly IProjectInformationService projectInformationService;

        private string author;
        private string company;
        private string description;
        private string index;
        private string title;

        /// <summary>
        /// Stays null in placeholder instances, which never call InitCustomInformation.
        /// </summary>
        private readonly CustomFields customFields;

        /// <summary>
        /// Loads everything eagerly, in this order: the five text fields (empty strings where a key
        /// is missing), the path, both pictures, the attachment count and the custom fields. Every
        /// step calls the service directly, so this constructor needs a non-null service.
        /// </summary>
        public ProjectInformation(IProject iproject, IProjectInformationService iprojectInformationService)
        {
            this.customFields = new CustomFields(iprojectInformationService);
            this.project = iproject;
            this.projectInformationService = iprojectInformationService;

            IProjectInfoObject projetInfoObject = this.projectInformationService.GetProjetInfoObject(this.project);

            this.title       = GetProjectInformation(PROPERTY_TITLE, projetInfoObject);
            this.author      = GetProjectInformation(PROPERTY_AUTHOR, projetInfoObject);
            this.company     = GetProjectInformation(PROPERTY_COMPANY, projetInfoObject);
            this.index       = GetProjectInformation(PROPERTY_INDEX, projetInfoObject);
            this.description = GetProjectInformation(PROPERTY_DESCRIPTION, projetInfoObject);

            this.ProjectPath = this.project.Path;

            ResetProjectPicture();

            this.MachineLayoutPicture = this.projectInformationService.GetMachineLayoutPicture(this.project);

            this.hasInfoDocuments = (this.AttachedDocuments().Count > 0);

            InitCustomInformation();
        }

        /// <summary>
        /// Creates a "placeholder" like object as result of an error with the project.
        /// </summary>
        /// <param name="title">Tile to display on the placeholder.</param>
        /// <param name="path">Path to the project with the error.</param>
        private ProjectInformation(string title, string path)
        {
            // Project, service and custom fields stay null here. The setters and
            // RemoveProjectImage therefore only change memory, and CustomInformation keeps its
            // empty initial list.
            this.title = title;
            this.ProjectPath = path;

            // Uses empty arrays rather than null, so HasProjectImage is false. ConfigurationImage
            // skips reloading because project is null and returns a control with a null Source.
            this.ProjectPicture       = new byte[0];
            this.MachineLayoutPicture = new byte[0];

            this.author       = string.Empty;
            this.index        = string.Empty;
            this.description  = string.Empty;
            this.company      = string.Empty;
        }

        public bool HasInfoDocuments { get { return this.hasInfoDocuments; } }

        /// <summary>
        /// Gets the full path to the project.
        /// </summary>
        public string ProjectPath { get; private set; }

        /// <summary>
        /// The main constructor replaces this list through InitCustomInformation, while the
        /// placeholder keeps this empty one.
        /// </summary>
        private BindingList<CustomInformationField> customInformation = new BindingList<CustomInformationField>();
        /// <summary>
        /// Contains the fields for the customized project information from the project <br />
        /// In case there are no such fields the collection will be empty.
        /// </summary>
        public BindingList<CustomInformationField> CustomInformation
        {
            get { return customInformation; }
        }

        /// <summary>
        /// Returns true if the project has a image
        /// </summary>
        public bool HasProjectImage
        {
            // An empty array, as on placeholders, gives false.
            get { return this.ProjectPicture.Length > 0; }
        }

        /// <summary>
        /// Gets the project image or the default image if image does not exist
        /// </summary>
        public Image ProjectImage
        {
            get
            {
                // Both the stored bytes and the packaged default image URI are handed to
                // PictureHandling.CreateImage, which builds the control.
                return PictureHandling.CreateImage(this.ProjectPicture, new Uri("pack://application:,,,/GardeNor.Frame.Plugin;component/Resources/Images/DefaultProjectPicture.PNG"));
            }
        }

        /// <summary>
        /// Gets the cinfiguration image (machine layout picture)
        /// </summary>
        public Image ConfigurationImage
        {
            get
            {
                Image imageControl = new System.Windows.Controls.Image();

                // A handle of zero or more counts as an open project. In that case the picture is
                // re-read on every access, overwriting the cached MachineLayoutPicture, so changes
                // made elsewhere appear on the next read.
                if (this.project != null && this.project.Handle >= 0)
                {
                    this.MachineLayoutPicture = this.projectInformationService.GetMachineLayoutPicture(this.project);
                }

                if (this.MachineLayoutPicture.Length > 0)
                {
                    Stream stream = new MemoryStream(this.MachineLayoutPicture);
                    // Decodes the bytes with the JPEG decoder and uses only its first frame as the
                    // image source.
                    BitmapDecoder decoder = new JpegBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                    BitmapSource bitmapSource = decoder.Frames[0];
                    imageControl.Source = bitmapSource;
                }
                else
                {
                    // With no layout picture the property still returns a control, just an empty
                    // one, never null.
                    imageControl.Source = null;
                }

                return imageControl;
            }
        }

        /// <summary>
        /// Deletes the selected structured view node and (if exists) the external file with links to the structured view.
        /// </summary>
        /// <param name="documentToDelete">Contains the structured view node representing the attached document.</param>
        public void DeleteAttacedDocument(AttachedDocument documentToDelete)
        {
            // A null document or a document without a node is ignored silently.
            if (documentToDelete == null || documentToDelete.StructuredViewNode == null)
                return;

            IStructuredView attachmentStructuredView = documentToDelete.StructuredViewNode.StructuredView;
            ISVNode[] nodesToRemove = new ISVNode[] { documentToDelete.StructuredViewNode };

            IMetaObjectStub attachedFileMetaObjectStub = documentToDelete.StructuredViewNode.GetMetaObjectStub();
            // Reads the node's object as an external file object. Its FileId is captured before
            // the node is removed, so it is still available for matching embedded files
            // afterwards.
            IExternalFileObject externalFileObject = (IExternalFileObject)SystemInstances.ObjectMgr.GetObjectToRead(this.project.Handle, attachedFileMetaObjectStub.ObjectGuid).Object;
            string deletedFileId = externalFileObject.FileReference.FileId;
            attachmentStructuredView.Remove(nodesToRemove);

            //Get all objects
            var objDict = new Dictionary<Guid, IMetaObject>();
            // Every project object is read into a dictionary so that embedded file objects named
            // exactly like the deleted FileId can be found. For example, a FileId of "abc" removes
            // every embedded file object named "abc" and leaves all others. The cost grows with
            // the number of objects in the project.
            Guid[] objects = SystemInstances.ObjectMgr.GetAllObjects(this.project.Handle);
            foreach (Guid item in objects)
            {
                var obj = SystemInstances.ObjectMgr.GetObjectToRead(this.project.Handle, item);
                objDict.Add(obj.ObjectGuid, obj);
            }

            // Get all Embedded Files Objects
            var embeddedFilesObjects = objDict.Values
                .Where(obj => obj.Object is IEmbeddedFileObject && obj.Name.Equals(deletedFileId))
                .Select(embeddedObject => (IEmbeddedFileObject) embeddedObject.Object)
                .ToList();

            // Foreach Embedded Files objects, remove it
            if (embeddedFilesObjects.Count > 0)
                embeddedFilesObjects.ForEach(
                    me =>
                    SystemInstances.ObjectMgr.RemoveObject(this.project.Handle, me.MetaObject.ObjectGuid));
        }

        /// <summary>
        /// Gets an object implementing the external file reader interface.
        /// </summary>
        public IExternalFileReader GetExternalFileReader()
        {
            // Returns null instead of throwing when there is no service, as on placeholder
            // instances.
            return this.projectInformationService != null ? this.projectInformationService.GetExternalFileReader(this.project) : null;
        }

        /// <summary> 
        /// Set the selection property for an attached document.  
        /// </summary> 
        /// <param name="document">attached document node where selection property needs to be set</param> 
        /// <param name="isSelected">true for making selected, otherwise false for unselected</param>
        public void SetSelected(AttachedDocument document, bool isSelected)
        {
            // Stores the flag on the attachment node's own object, identified by the node's
            // ObjectGuid.
            SetSelectedProperty(document.StructuredViewNode.ObjectGuid, isSelected);
        }

        /// <summary>
        /// A plain flag: nothing in this class reads or sets it.
        /// </summary>
        public bool HasDetailInformation { get; set; }

        /// <summary>
        /// Removes the project image from the project if exists, else will not modify anything.
        /// </summary>
        public void RemoveProjectImage()
        {
            // Placeholders have no service, so nothing happens there. Otherwise the picture is
            // deleted and then re-read, so ProjectPicture and HasProjectImage reflect the
            // service's current state.
            if (this.projectInformationService != null)
            {
                this.projectInformationService.DeleteProjectPicture(this.project);
                ResetProjectPicture();
            }
        }

        private void ResetProjectPicture()
        {
            // Refreshes the cached bytes from the service. Every operation here that can change
            // the project picture calls it afterwards.
            this.ProjectPicture = this.projectInformationService.GetProjectPicture(this.project);
        }

        /// <summary>
        /// Gets a list of AttachedDocument in the project
        /// </summary>
        public List<AttachedDocument> AttachedDocuments()
        {
            var attachedDocuments = new List<AttachedDocument>();

            // Each missing piece (service, structured view, attachments folder) yields an empty
            // list rather than null.
            if (this.projectInformationService == null)
                return attachedDocuments;

            IStructuredViewer structuredView = this.projectInformationService.GetStructuredView(this.project);
            if (structuredView == null)
                return attachedDocuments;

            var attachmentsFolder = structuredView.GetFolder(FOLDER_NAME_ATTACHMENTS);
            if (attachmentsFolder == null)
                return attachedDocuments;

            // Ids run sequentially over non-folder children only and restart at zero on each call.
            // For example, children [file, folder, file] get ids 0 and 1. Nested folders are not
            // searched.
            var documentId = 0;
            foreach (var structuredViewIterator in attachmentsFolder.Children)
            {
                if (!structuredViewIterator.IsFolder)
                {
                    var metaObject = structuredViewIterator.GetObjectToRead();
                    // A document without a selection property reads as unselected.
                    ProjectInformationSelectedProperty property = ProjectInformationSelectedProperty.GetSelectedPropertyFromMetaObject(metaObject);
                    var attachedDocument = new AttachedDocument()
                    {
                        StructuredViewNode = structuredViewIterator,
                        IsSelected = property != null  ? property.Selected : false,
                        DocumentId = documentId++
                    };
                    attachedDocuments.Add(attachedDocument);
                }
            }
            return attachedDocuments;
        }

        private void InitCustomInformation()
        {
            if (this.projectInformationService != null)
            {
                // Enables list-change notifications so that bound views see edits to the fields.
                this.customInformation = new BindingList<CustomInformationField>(this.customFields.GetCustomInformationFields(project)) {RaiseListChangedEvents = true};
            }
            else
            {
                this.customInformation = new BindingList<CustomInformationField>() {RaiseListChangedEvents = true};
            }
        }

        /// <summary>
        /// Updates or creates the selection property on any object identified by guid, then commits
        /// it. SetSelected passes an attachment node's guid here. Does nothing when there is no
        /// project.
        /// </summary>
        public void SetSelectedProperty(Guid projectImageGuid, bool isSelected)
        {
            if (this.project == null)
                return;
            // Opens the object for modification. The SetObject call below commits it, so the two
            // steps only take effect together.
            var metaObject = SystemInstances.ObjectMgr.GetObjectToModify(this.project.Handle, projectImageGuid);
            var property = metaObject.GetProperty(ProjectInformationSelectedProperty.GUID) as ProjectInformationSelectedProperty;
            if (property != null)
            {
                property.Selected = isSelected;
            }
            else
            {
                property = new ProjectInformationSelectedProperty(isSelected);
                metaObject.AddProperty(property);
            }

            SystemInstances.ObjectMgr.SetObject(metaObject, true, null);
        }

        public static ProjectInformation CreateInvalidProjectInformation(FileInfo path)
        {
            // The localized title marks the placeholder. All other text fields are empty and no
            // project is opened.
            return new ProjectInformation(new Loc("Properties:Invalid_Project_Information").Text, path.ToString());
        }

        public static ProjectInformation CreateForEncryptedProject(FileInfo path)
        {
            return new ProjectInformation(new Loc("Properties:Encrypted_Project_Title").Text,  path.ToString());
        }

        /// <summary>
        /// Returns an empty string when the info object is null or the key is missing. Otherwise
        /// returns the stored value's ToString().
        /// </summary>
        private static string GetProjectInformation(string property, IProjectInfoObject ProjetInfoObject)
        {
            if (ProjetInfoObject == null )
                return string.Empty;
            return ProjetInfoObject.ContainsValue(property) ? ProjetInfoObject.GetValue(property).ToString() : string.Empty;
        }

        /// <summary>
        /// Saves a value on project information properties.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="value">A custom information value.</param>
        public void DoSaveCustomFieldValue(string propertyName, string value)
        {
            // Custom fields are saved the same way as the standard fields, keyed by property name.
            this.SaveProjectInformationProperty(propertyName, value);
        }

        /// <summary>
        /// Saves a value on project information properties.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="value">A custom information value.</param>
        private void SaveProjectInformationProperty(string propertyName, string value)
        {
            if (this.projectInformationService == null)
                return;

            // The service writes the value into the project but updates none of the fields here,
            // which is why each setter assigns its field first.
            this.projectInformationService.SetProjectInformation(propertyName, value, this.project);
        }

        /// <summary>
        /// Overwritten on each ConfigurationImage read while a project is open.
        /// </summary>
        public byte[] MachineLayoutPicture { get; set; }

        public string Title
        {
            get
            {
                return this.title;
            }

            set
            {
                // Sets the field even when saving is skipped for lack of a service, so
                // placeholders keep edits only in memory. The other four setters follow the same
                // pattern.
                this.title = value;
                this.SaveProjectInformationProperty(PROPERTY_TITLE, value);
            }
        }

        public string Author
        {
            get
            {
                return this.author;
            }

            set
            {
                this.author = value;
                this.SaveProjectInformationProperty(PROPERTY_AUTHOR, value);
            }
        }

        public string Company
        {
            get
            {
                return this.company;
            }

            set
            {
                this.company = value;
                this.SaveProjectInformationProperty(PROPERTY_COMPANY, value);
            }
        }

        public string Index
        {
            get
            {
                return this.index;
            }

            set
            {
                this.index = value;
                this.SaveProjectInformationProperty(PROPERTY_INDEX, value);
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }

            set
            {
                this.description = value;
                this.SaveProjectInformationProperty(PROPERTY_DESCRIPTION, value);
            }
        }

        /// <summary>
        /// Filled from the service at construction and after every picture change, and set to an
        /// empty array on placeholders.
        /// </summary>
        public byte[] ProjectPicture { get; set; }

        public void LetUserSelectNewProjectPicture(string dialogTitle, string fileFilter, string initialDirectory)
        {
            // Re-reads the picture after the service's dialog, so ProjectPicture and
            // HasProjectImage reflect whatever the user chose.
            if (this.projectInformationService == null)
                return;

            this.projectInformationService.LetUserSelectNewProjectPicture(this.project, dialogTitle, fileFilter, initialDirectory);
            ResetProjectPicture();
        }
    }
}
