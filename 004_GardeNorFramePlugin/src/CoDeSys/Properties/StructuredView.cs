/*
 * Manages folders directly under the POU structured view of the current project and links external
 * files into them through the CoDeSys object manager and component factories.
 * AddExternalFileToFolder first makes sure a top-level folder with the given name exists and then
 * creates a linked external file object inside it. If that creation yields Guid.Empty, it falls
 * back to the interactive add-object service. Every lookup goes through getRootPOU with the
 * project's handle, so the project must hold a valid handle before any call. File picking runs
 * through a replaceable delegate: a modal open-file dialog by default, or one supplied by a
 * subclass.
 */
using System;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Components;
using System.Windows.Forms;
using System.IO;
using _3S.CoDeSys.ExternalFileObject;
using _3S.CoDeSys.Core.External;
using _3S.CoDeSys.ObjectCommands;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Logging;
using _3S.CoDeSys.Core.Views;
using IProject = GardeNor.Frame.Plugin.Domain.IProject;

namespace GardeNor.Frame.Plugin.CoDeSys.Properties
{
    public class StructuredView : IExternalFileReader, IStructuredViewer
    {
        public static readonly Guid FOLDER_DEVICE_GUID = new Guid("D9B2B2CC-EA99-4c3b-AA42-1E5C49E65B84");
        private static readonly Guid FOLDER_OBJECT_FACTORY_GUID = new Guid("{ba66a801-c738-4176-b072-dfe26ace36d3}");
        public static readonly Guid FOLDER_POU_GUID = new Guid("{21AF5390-2942-461a-BF89-951AAF6999F1}");
        public static readonly Guid EXTERNAL_FILE_EDITOR_VIEW_GUID = new Guid("{05BF6522-82CA-4331-95A5-EA41C8BAFF8F}");

        private readonly IProject project;
        private readonly Func<string, string, string, string> fileSelector;

        /// <summary>
        /// The default selector shows a single-file dialog that requires the file to exist.
        /// Cancelling returns string.Empty, not null, so callers must test for an empty path.
        /// </summary>
        public StructuredView(IProject project) :this(project, (fileSelectionTitle, fileSelectionFilter, initialDirectory) =>
        {
            using (var openFileDialog = new OpenFileDialog
            {
                Title = fileSelectionTitle,
                Filter = fileSelectionFilter,
                InitialDirectory = initialDirectory,
                CheckFileExists = true,
                ShowHelp = false,
                Multiselect = false
            })
            {
                if (openFileDialog.ShowDialog() != DialogResult.OK) 
                    return string.Empty;

                return openFileDialog.FileName;
            }
        })
        {
            this.project = project;
        }

        /// <summary>
        /// Lets a subclass swap the dialog for another selector. Its arguments are the title, the
        /// filter and the initial directory, and it returns the chosen path.
        /// </summary>
        protected StructuredView(IProject project, Func<string, string, string, string> fileSelector)
        {
            this.project = project;
            this.fileSelector = fileSelector;
        }

        
        public string SelectExternalFile(string fileSelectionTitle, string fileSelectionFilter, string initialDirectory)
        {
            return fileSelector(fileSelectionTitle, fileSelectionFilter, initialDirectory);
        }
        /// <summary>
        /// Adds the external file to folder and returns the external file guid.
        /// </summary>        
        public Guid AddExternalFileToFolder(string folderName, string externalFilePath)
        {
            // AddFolder returns early when the folder already exists, so calling it every time is
            // harmless. GetFolder then fetches the structured-view node, because AddFolder returns
            // only the folder object and the node is needed as the parent.
            AddFolder(folderName);
            var svSourceFilesFolder = GetFolder(folderName);
            if (svSourceFilesFolder == null)
            {
                return Guid.Empty;
            }

            Guid ExternalFileGuid = CreateExternalFileWithFileReference(svSourceFilesFolder, externalFilePath);

            if (ExternalFileGuid != Guid.Empty)
            {
                return ExternalFileGuid;
            }
            // Fallback: open the add-object dialog rooted at the folder, with a filter that
            // accepts every factory type, and return whatever GUID the service reports.
            ValidObjectTypeDelegate FilterObjects = new ValidObjectTypeDelegate(FilterTypesToAdd);
            var AODService = (IAddObjectService)ComponentManager.Singleton.CreateInstance(new Guid("{22c27ae6-4e33-497b-9097-1b46837e4290}"));
            AODService.Invoke("Add external file",
                              svSourceFilesFolder.ObjectGuid, // Root-Node
                              "a new file",
                              FilterObjects,
                              false);
            return AODService.ObjectGuid;
        }

        public Guid CreateExternalFileWithFileReference(ISVNode svroot, string fileName)
        {
            // The node name is the text after the last directory separator. For example,
            // "C:\src\a.txt" gives "a.txt" on Windows; with no separator, LastIndexOf returns -1
            // and the whole name is kept. A fresh GUID is used, and no existing object is deleted.
            return CreateExternalFileWithFileReference(
                   svroot, fileName, fileName.Substring(fileName.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1),
                   System.Guid.NewGuid(), false);
        }

        public Guid CreateExternalFileWithFileReference(ISVNode svroot, string fileName, string nodeName,
            Guid newObjectGuid, bool checkAndDeleteExisting)
        {
            var ObjFactory = (IObjectFactory)ComponentManager.Singleton.CreateInstance(new Guid("{0a6daff5-1070-41c6-bd4e-bc13961a190b}"));

            var metaObject = (IExternalFileObject3)ObjFactory.Create();
            if (metaObject != null)
            {
                // The file is referenced as linked, not copied, and updates on save.
                metaObject.Initialize(fileName, ReferenceMode.Linked, AutoUpdateMode.OnSave);

                // Removing any object that already holds this GUID lets a caller re-create a node
                // under a known GUID without a clash.
                if (checkAndDeleteExisting)
                {
                    DeleteMetaObject(newObjectGuid);
                }

                svroot.AddObject(newObjectGuid, metaObject, nodeName, -1);
                // The factory is told about the object only after it sits in the tree. The object
                // is then reopened for modification so that its file reference can be adjusted.
                ObjFactory.ObjectCreated(project.Handle, newObjectGuid);
                IMetaObject createdObject = SystemInstances.ObjectMgr.GetObjectToModify(project.Handle, newObjectGuid);

                IExternalFileObject fileObj = (IExternalFileObject)createdObject.Object;
                IFileReference fileRef = fileObj.FileReference;
                // When a reference exists, it is marked embedded and frozen, so the project keeps
                // its own copy of the data.
                if (fileRef != null)
                {
                    fileRef.AutoUpdateMode = AutoUpdateMode.OnSave;
                    fileRef.Embedded = true;
                    fileRef.Freeze();
                }
                
                // Writes the modified object back; this must follow GetObjectToModify for the
                // changes to be kept.
                SystemInstances.ObjectMgr.SetObject(createdObject, true, null);
                
                return newObjectGuid;
            }
            // Reached only when the factory returned null.
            return Guid.Empty;

        }

        /// <summary>
        /// A GUID that is not in the project is silently ignored.
        /// </summary>
        public void DeleteMetaObject(Guid objectGuid)
        {
            if (SystemInstances.ObjectMgr.ExistsObject(project.Handle, objectGuid))
            {
                SystemInstances.ObjectMgr.RemoveObject(project.Handle, objectGuid);
            }
        }

        private IStructuredView getRootPOU()
        {
            return SystemInstances.ObjectMgr.GetStructuredView(project.Handle, StructuredView.FOLDER_POU_GUID);
        }

        /// <summary>
        /// Returns the existing folder with this name if there is one. Otherwise it adds a new
        /// folder under the POU root with a fresh GUID and returns the factory-created object.
        /// </summary>
        public IFolderObject AddFolder(string folderName)
        {
            var currFolder = GetFolder(folderName);
            if (currFolder != null)
            {
                return currFolder.GetObjectToRead().Object as IFolderObject;
            }
            var sv = getRootPOU();
            IObjectFactory factory1 = (IObjectFactory)ComponentManager.Singleton.CreateInstance(FOLDER_OBJECT_FACTORY_GUID);
            IFolderObject folder = (IFolderObject)factory1.Create();
            sv.AddObject(Guid.NewGuid(), folder, folderName);
            return folder;
        }

        public int TopLevelFoldersCount()
        {
            return getRootPOU().ChildCount;
        }

        /// <summary>
        /// Only direct children of the POU root are searched, and only folder nodes whose name
        /// matches exactly and case-sensitively; the first match wins. Any exception while
        /// enumerating is logged, and null is returned, the same as not found.
        /// </summary>
        public ISVNode GetFolder(string foldername)
        {

            ISVNode foundFolder = null;
            try
            {
                foreach (ISVNode folder in getRootPOU().Children)
                {
                    if (folder.IsFolder && folder.Name.Equals(foldername))
                    {
                        foundFolder = folder;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            return foundFolder;
        }

        public void OpenExternalFile(ISVNode externalFileNode)
        {
            // The editor view is created from the node's meta object stub through the external
            // editor view factory.
            IExternalEditorViewFactory factory = (IExternalEditorViewFactory)ComponentManager.Singleton.CreateInstance(EXTERNAL_FILE_EDITOR_VIEW_GUID);
            factory.Create(externalFileNode.GetMetaObjectStub());
        }

        /// <summary>
        /// Overwrites or creates the target file with the stored physical data of the reference.
        /// Nodes that are not external files are skipped. Failures are logged, not thrown, so a
        /// caller cannot tell whether the save succeeded.
        /// </summary>
        public void SaveExternalFile(ISVNode externalFileNode, string filename)
        {
            try
            {
                var metaObject = externalFileNode.GetObjectToRead();
                var extFileMetaObject = metaObject.Object as IExternalFileObject;
                if (extFileMetaObject == null)
                {
                    return;
                }
                byte[] externalFileData = extFileMetaObject.FileReference.GetPhysicalData();
                using (var destinationFile = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite))
                {
                    try
                    {
                        destinationFile.Write(externalFileData, 0, externalFileData.Length);
                    }
                    finally
                    {
                        destinationFile.Flush();
                        destinationFile.Close();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("Save of ExternalFile failed", e);
            }
        }

        /// <summary>
        /// Accepting every type lets the add-object dialog offer all factories.
        /// </summary>
        public bool FilterTypesToAdd(Type factorytype)
        {
            return true;
        }
    }
}
