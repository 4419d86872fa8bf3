/*
 * Reads and writes named values in the project's project-information object in the CODESYS object
 * manager, and creates that object on the first non-empty write. Project and layout picture calls
 * are passed on to two IPicture instances. Every read returns null, an empty string or false when
 * the object or value is missing.
 */
using System.Resources;
using System.Windows;
using GardeNor.Frame.Plugin.Domain;
using System;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.ProjectInfoObject;
using IProject = GardeNor.Frame.Plugin.Domain.IProject;

namespace GardeNor.Frame.Plugin.CoDeSys.Properties
{
    public class ProjectInformationService : IProjectInformationService
    {
        /// <summary>
        /// The parameterless constructor takes both pictures from Pictures.
        /// </summary>
        private readonly GardeNor.Frame.Plugin.Domain.IPicture projectPicture;
        private readonly GardeNor.Frame.Plugin.Domain.IPicture layoutPicture;

        /// <summary>
        /// This fixed GUID is used both to find the information object and to add it when it is
        /// created.
        /// </summary>
        public static readonly Guid GUID_PROJECTINFOOBJECT = new Guid("{11C0FC3A-9BCF-4dd8-AC38-EFB93363E521}");
        /// <summary>
        /// This is the component GUID used to create the object factory for a new information
        /// object.
        /// </summary>
        private const string PROJECTINFOOBJECTFACTORY_GUID = "045b9b01-ff24-46da-bccd-2555a26ff8ad";

        public ProjectInformationService() : 
            this(Pictures.GetProjectPicture(), Pictures.GetLayoutPicture())
        {
        }

        public ProjectInformationService(GardeNor.Frame.Plugin.Domain.IPicture projectPicture, GardeNor.Frame.Plugin.Domain.IPicture layoutPicture)
        {
            this.projectPicture = projectPicture;
            this.layoutPicture = layoutPicture;
        }

        public IProjectInfoObject GetProjetInfoObject(IProject project)
        {
            // Returns null when there is no project or no object manager. Errors while scanning
            // are logged and also give null.
            if (project == null || SystemInstances.ObjectMgr == null) return null;
            try
            {
                Guid[] guids = SystemInstances.ObjectMgr.GetAllObjects(project.Handle);
                foreach (Guid guid in guids)
                {
                    // Checks every object GUID of the project against the fixed one, and returns
                    // the first match whose object is an IProjectInfoObject.
                    if (!guid.Equals(GUID_PROJECTINFOOBJECT)) continue;
                    IMetaObject meta = SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, guid);
                    if (meta == null) continue;
                    var projInfo = meta.Object as IProjectInfoObject;
                    if (projInfo != null)
                        return projInfo;
                }
            }
            catch (Exception ex)
            {
                Logging.Log.Error(ex);
            }
            return null;
        }
        
        /// <summary>
        /// First gets a modifiable copy of the existing object, or creates the object if it is
        /// missing. It then stores the value and hands the copy back through SetObject.
        /// </summary>
        public void SetProjectInformation(string propertyName, string value, IProject project)
        {
            if (project == null) return;
            IMetaObject meta = null;
            IMetaObject metaMod = null;
            try
            {
                if (SystemInstances.ObjectMgr.ExistsObject(project.Handle, GUID_PROJECTINFOOBJECT))
                {
                    meta = SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, GUID_PROJECTINFOOBJECT);
                }

                // Clearing a value on a project that has no information object leaves it without
                // one.
                if (meta == null && value == string.Empty)
                {
                    return;
                }

                if (meta != null)
                {
                    var projInfo = meta.Object as IProjectInfoObject;
                    if (projInfo != null)
                    {
                        metaMod = SystemInstances.ObjectMgr.GetObjectToModify(project.Handle, meta.ObjectGuid);
                    }
                }

                // This path also runs when the object exists but is not an IProjectInfoObject. The
                // new object is added with a null parent GUID and the fixed GUID, and the factory
                // is told about it before a modifiable copy is requested.
                if (metaMod == null && value != string.Empty)
                {
                    var factory = (IObjectFactory)ComponentManager.Singleton.CreateInstance(new Guid(PROJECTINFOOBJECTFACTORY_GUID));
                    string[] fileextensions = new string[0];
                    IProjectInfoObject newProjectInfoObject = (IProjectInfoObject)factory.Create(fileextensions);

                    Guid guid = SystemInstances.ObjectMgr.AddObject(project.Handle, Guid.Empty, GUID_PROJECTINFOOBJECT, newProjectInfoObject, "Project Information", -1);
                    factory.ObjectCreated(project.Handle, guid);
                    metaMod = SystemInstances.ObjectMgr.GetObjectToModify(project.Handle, guid);
                }

                if (metaMod == null) return;
                var infObj = (IProjectInfoObject)metaMod.Object;
                infObj.PutValue(propertyName, value);
            }
            finally
            {
                // SetObject runs in finally, so the modifiable copy is handed back even if
                // PutValue throws.
                if (metaMod != null)
                    SystemInstances.ObjectMgr.SetObject(metaMod, true, null);
            }
        }

        public IStructuredViewer GetStructuredView(IProject project)
        {
            // Each call returns a new StructuredView, here and in GetExternalFileReader.
            return new StructuredView(project);
        }

        public IExternalFileReader GetExternalFileReader(IProject project)
        {
            return new StructuredView(project);
        }

        public byte[] GetMachineLayoutPicture(IProject project)
        {
            return layoutPicture.GetPictureAsByteArray(project);
        }

        /// <summary>
        /// A missing object or missing value gives an empty string. A stored value that is not a
        /// string makes the cast throw InvalidCastException.
        /// </summary>
        public string GetProjectInformation(string key, IProject project)
        {
            IProjectInfoObject projectInfoObject = GetProjetInfoObject(project);
            if (projectInfoObject == null)
            {
                return string.Empty;
            }
         
            var value = projectInfoObject.GetValue(key);
            if (value == null)
            {
                return string.Empty;
            }

            return (string)value;
        }

        public byte[] GetProjectPicture(IProject project)
        {
            return projectPicture.GetPictureAsByteArray(project);
        }

        public void DeleteProjectPicture(IProject project)
        {
            projectPicture.Delete(project, true);
        }

        public void LetUserSelectNewProjectPicture(IProject project, string dialogTitle, string fileFilter, string initialDirectory)
        {
            projectPicture.LetUserSelectAndSave(project, dialogTitle, fileFilter, initialDirectory, true);
        }

        /// <summary>
        /// Returns true even when the stored value is an empty string.
        /// </summary>
        public bool HasProjectInformationFor(string key, IProject project)
        {
            IProjectInfoObject projectInfoObject = GetProjetInfoObject(project);

            if (projectInfoObject == null)
            {
                return false;
            }

            var value = projectInfoObject.GetValue(key);
            return value != null;
        }
    }
}
