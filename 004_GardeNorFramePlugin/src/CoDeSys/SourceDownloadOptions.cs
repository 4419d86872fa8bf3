/*
 * Reads and updates a project-level option that lists the content type GUIDs included in the
 * source download, then writes the changed options back into the project. OptionKey resolves the
 * project option root and the sub key for the source download category. SourceDownloadContent
 * reads and writes the Guid array stored under that key. ActivateDownloadInformationFilesOption
 * appends one fixed GUID to that array if it is missing, stores the array, and then calls
 * SaveProjectOptions. SaveProjectOptions serialises the whole project option root and stores the
 * bytes in the workspace object's OptionData. That last step reads the primary project's handle,
 * so a primary project is expected to be open.
 */
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Options;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;

namespace GardeNor.Frame.Plugin.CoDeSys
{
    internal static class SourceDownloadOptions
    {
        /// <summary>
        /// workspace object
        /// </summary>
        private readonly static Guid workspaceObject = new Guid("{6470A90F-B7CB-43ac-9AE5-94B2338B4573}");

        /// <summary>
        /// GUID of the option node
        /// </summary>
        private readonly static String SOURCE_DOWNLOAD_CATEGORIES = "{FE9F63D4-9E34-43ce-9322-D46747A00F33}";

        /// <summary>
        /// key in which our type values are stored
        /// </summary>
        private readonly static String SOURCEDOWNLOAD_CONTENT2 = "SourceDownloadContent2";

        /// <summary>
        /// Content type GUID that ActivateDownloadInformationFilesOption ensures is present in
        /// SourceDownloadContent.
        /// </summary>
        private readonly static Guid compileInfoInSourceDownload = new Guid("{B0B53F83-AF78-49aa-8133-0063F476BD7C}");

        /// <summary>
        /// Get and set the list of content types that are included in the source download
        /// </summary>
        public static Guid[] SourceDownloadContent
        {
            get
            {
                Guid[] value = null;

                IOptionKey ok = OptionKey;
                // Yields null when there is no project option root, or when the value is missing
                // or not stored as a Guid array, so callers must handle null.
                if (ok != null && ok.HasValue(SOURCEDOWNLOAD_CONTENT2, typeof(Guid[])))
                {
                    value = (Guid[])ok[SOURCEDOWNLOAD_CONTENT2];
                }

                return value;
            }

            set
            {
                IOptionKey ok = OptionKey;
                // Without a project option root the setter silently stores nothing.
                if (ok != null)
                {
                    ok.CreateSubKey(SOURCEDOWNLOAD_CONTENT2);
                    ok[SOURCEDOWNLOAD_CONTENT2] = value;
                }
            }
        }
        
        private static IOptionKey OptionKey 
        {
            get
            {
                IOptionKey result; 

                // Each read gets or creates the category sub key, so reading options can add an
                // empty key to the project options.
                result = SystemInstances.OptionStorage.GetRootKey(OptionRoot.Project);
                if (result != null)
                {
                    result = result.CreateSubKey(SOURCE_DOWNLOAD_CATEGORIES);
                }

                return result;
            }
        }

        /// <summary>
        /// Will activate the Information files for the source download
        /// </summary>
        public static void ActivateDownloadInformationFilesOption()
        {
            Guid[] currentGuidList = SourceDownloadContent;
            List<Guid> updatedGuidList = null;

            if (currentGuidList != null)
            {
                updatedGuidList = new List<Guid>(currentGuidList);
            }
            else
            {
                updatedGuidList = new List<Guid>();
            }

            // The Contains check keeps repeated calls from adding duplicates; existing entries
            // keep their order and the GUID is appended at the end.
            if (!updatedGuidList.Contains(SourceDownloadOptions.compileInfoInSourceDownload))
            {
                updatedGuidList.Add(SourceDownloadOptions.compileInfoInSourceDownload);
            }

            currentGuidList = updatedGuidList.ToArray();
            SourceDownloadContent = currentGuidList;

            // Setting SourceDownloadContent only changes the option storage; this call copies the
            // serialised options into the project object.
            SaveProjectOptions();
        }

        private static void SaveProjectOptions()
        {
            IMetaObject meta = SystemInstances.ObjectMgr.GetObjectToModify(SystemInstances.Engine.Projects.PrimaryProject.Handle, workspaceObject);
            MemoryStream backupStream = new MemoryStream();
            // The entire Project option root is saved to the stream, not just the source download
            // key.
            SystemInstances.OptionStorage.Save(OptionRoot.Project, backupStream);

            // Save options.
            if (typeof(_3S.CoDeSys.WorkspaceObject.IWorkspaceObject).IsAssignableFrom(meta.Object.GetType()))
            {
                _3S.CoDeSys.WorkspaceObject.IWorkspaceObject workspace = meta.Object as _3S.CoDeSys.WorkspaceObject.IWorkspaceObject;
                workspace.OptionData = backupStream.ToArray();

                SystemInstances.ObjectMgr.SetObject(meta, true, null);
            }
        }
    }
}
