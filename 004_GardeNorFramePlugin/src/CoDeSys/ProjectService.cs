/*
 * Puts the engine's project collection and command components behind IProjectService, which opens,
 * creates, closes and archives projects and reads project information. The constructor subscribes
 * to engine events (primary switch, saving, closing, closed, object removed) and raises them again
 * as this service's own events. Close events are passed on only when they concern the primary
 * project's handle. The cached primaryProject wrapper follows the engine in two ways: the switch
 * event replaces it, and the PrimaryProject getter refreshes it when it is stale.
 * ChangeThePrimaryProject moves the PathChanged/DirtyChanged subscriptions from the old wrapper to
 * the new one. Long-running commands run between lengthyOperationModel.StartNew/IsActive=true and
 * Finish/IsActive=false in a finally block, and IOExceptions are logged and rethrown as
 * InvalidProjectException.
 */
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Logging;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using System;
using GardeNor.Frame.Plugin.Util;
using _3S.CoDeSys.Utilities;
using GardeNor.Frame.Plugin.CoDeSys.Properties;
using GardeNor.Frame.Plugin.Classic;
using System.IO;
using _3S.CoDeSys.VersionCompatibilityManager;
using IProject = GardeNor.Frame.Plugin.Domain.IProject;

namespace GardeNor.Frame.Plugin.CoDeSys
{
    public class ProjectService : IProjectService
    {
        /// <summary>
        /// Cached wrapper of the engine's primary project. Read it through PrimaryProject, which
        /// replaces it when it has gone stale. Assign it only through ChangeThePrimaryProject so
        /// the event subscriptions move with it.
        /// </summary>
        private IProject primaryProject;
        private readonly Guid PRIMARY_ATTRIBUTE_GUID = ProjectAttributes.Primary;
        /// <summary>
        /// Command component ids. All but the close command are created through the instance
        /// factory with a NewestVersionConstraint.
        /// </summary>
        private static readonly Guid OPEN_FILE_COMMAND_GUID = new Guid("{9D09E965-6254-46fd-9C21-B27FD2E97B52}");
        private static readonly Guid CLOSE_FILE_COMMAND_GUID = new Guid("{7b7d5056-5cd3-4132-9e49-d64781bf4a7c}");
        private static readonly Guid NEW_FILE_COMMAND_GUID = new Guid("{142063ff-039a-46ff-afd8-16c0c4afaacd}");
        private static readonly Guid SAVE_SEND_ARCHIVE_CMD_GUID = new Guid("{8184767E-1AE4-4071-A04D-A7E9D5A678F1}");
        private static readonly Guid EXTRACT_ARCHIVE_CMD_GUID = new Guid("{82CFEC92-88B8-4c43-803D-839D2905E589}");
        private static readonly Guid CDS_PROJECT_CONVERTER_GUID = new Guid("{e3bc006a-5e3e-4f8f-aee7-27fd1e0f2a3f}");
        private static readonly Guid CDS_LIBRARY_CONVERTER_GUID = new Guid("{941937bf-9a12-4174-814e-63d1523c94cc}");

        /// <summary>
        /// Handed to every Project wrapper built in MakeProject, so all wrappers share these two
        /// instances.
        /// </summary>
        private readonly UpdateDeviceVersion updateDeviceVersion;
        private readonly ChangeDevice changeDevice;
        /// <summary>
        /// Used only by GetProjectInformation, so that encrypted files are never opened just to
        /// read their information.
        /// </summary>
        private readonly ProjectEncryption encryption = new ProjectEncryption();
        private readonly LengthyOperationModel lengthyOperationModel;
        private readonly ISpecialPaths specialPaths;

        /// <summary>
        /// The engine subscriptions are lambdas and are never removed, so every instance keeps
        /// receiving engine events for as long as the engine raises them. updateDeviceVersion and
        /// changeDevice are given this service.
        /// </summary>
        public ProjectService(ISystemEngine systemEngine, LengthyOperationModel lengthyOperationModel, ISpecialPaths specialPaths)
        {
            this.lengthyOperationModel = lengthyOperationModel;
            this.specialPaths = specialPaths;

            updateDeviceVersion = new UpdateDeviceVersion(this, systemEngine, lengthyOperationModel);
            changeDevice = new ChangeDevice(this, systemEngine, lengthyOperationModel);

            SystemInstances.Engine.Projects.AfterPrimaryProjectSwitched += Projects_AfterPrimaryProjectSwitched;
            SystemInstances.ObjectMgr.ProjectSaving += (sender, args) => InvokeBeforeSavingProject();
            SystemInstances.ObjectMgr.ProjectClosing += (sender, args) => InvokeBeforePrimaryProjectClosing(args);
            SystemInstances.ObjectMgr.ProjectClosed += (sender, args) => InvokeAfterPrimaryProjectClosed(args);
            SystemInstances.ObjectMgr.ObjectRemoved += (sender, args) => InvokeAfterDeletingObject(args);
        }

        /// <summary>
        /// True only for an open project that is not primary, not a library or compiled library,
        /// and carries ReadOnly. This is the attribute set OpenAsSecondaryProject uses. A null
        /// collection gives false, and null entries are skipped.
        /// </summary>
        public bool HasSecondaryProject
        {
            get
            {
                if (SystemInstances.Engine.Projects.Projects == null)
                    return false;

                foreach (var project in SystemInstances.Engine.Projects.Projects)
                {
                    if (project == null)
                        continue;

                    if (project.Primary)
                        continue;

                    if (project.HasAttribute(ProjectAttributes.Library))
                        continue;

                    if (project.HasAttribute(ProjectAttributes.CompiledLibrary))
                        continue;

                    if (project.HasAttribute(ProjectAttributes.ReadOnly))
                        return true;
                }

                return false;
            }
        }

        #region Primary and Secondary Projects
        public event Action<IProjectService> PrimaryProjectChanged;
        public event Action BeforeSavingProject;
        public event Action BeforeClosingPrimaryProject;
        public event Action AfterPrimaryProjectClosed;
        public event Action<Guid> AfterObjectDeleted;

        /// <summary>
        /// The engine reports closes for every project, and only the one whose handle matches the
        /// primary's is passed on. Reading PrimaryProject here may itself refresh the cache and
        /// raise PrimaryProjectChanged first.
        /// </summary>
        private void InvokeAfterPrimaryProjectClosed(ProjectClosedEventArgs args)
        {
            if (HasPrimaryProject && args.ProjectHandle == PrimaryProject.Handle)
            {
                // The handler is copied to a local so an unsubscribe between the null check and
                // the call cannot leave a null delegate to invoke.
                var handler = AfterPrimaryProjectClosed;
                if (handler != null) handler.Invoke();
            }
        }

        private void InvokeBeforePrimaryProjectClosing(ProjectClosingEventArgs args)
        {
            if (HasPrimaryProject && args.ProjectHandle == PrimaryProject.Handle)
            {
                var handler = BeforeClosingPrimaryProject;
                if (handler != null) handler.Invoke();
            }
        }

        /// <summary>
        /// Raised for every engine project save, not only for the primary project's save, because
        /// no handle is checked.
        /// </summary>
        private void InvokeBeforeSavingProject()
        {
            var handler = BeforeSavingProject;
            if (handler != null) handler.Invoke();
        }

        /// <summary>
        /// Passes on the removed object's guid. Events without arguments or without a meta object
        /// are dropped.
        /// </summary>
        private void InvokeAfterDeletingObject(ObjectRemovedEventArgs e)
        {
            if (e != null && e.MetaObject != null)
            {
                var handler = AfterObjectDeleted;
                if (handler != null)
                {
                    handler.Invoke(e.MetaObject.ObjectGuid);
                }
            }
        }
        public event Action<IProject> DirtyChanged;
        /// <summary>
        /// A getter with side effects. Example: the engine's primary is at path A and the cache
        /// holds a wrapper for B. A new wrapper for A is built, handlers are moved,
        /// PrimaryProjectChanged fires, and the A wrapper is returned. If the engine has no primary
        /// but the cache is set, the cache becomes null, the event fires, and null is returned.
        /// </summary>
        public IProject PrimaryProject
        {
            get
            {
                if (!HasPrimaryProject)
                {
                    if (primaryProject != null)
                    {
                        ChangeThePrimaryProject(primaryProject, null);
                    }
                }
                else if (primaryProject == null || primaryProject.Path != SystemInstances.Engine.Projects.PrimaryProject.Path)
                {
                    ChangeThePrimaryProject(primaryProject, MakeProject(SystemInstances.Engine.Projects.PrimaryProject));
                }
                
                return primaryProject; 
            }
        }

        public bool HasPrimaryProject
        {
            get { return SystemInstances.Engine.Projects.PrimaryProject != null; }
        }

        /// <summary>
        /// Reads the engine's primary project without a HasPrimaryProject check, so callers must
        /// make sure a primary project is open.
        /// </summary>
        public bool PrimaryProjectIsDirty
        {
            get
            {
                return SystemInstances.Engine.Projects.PrimaryProject.Dirty;
            }
        }


        /// <summary>
        /// Uses the engine API directly with the Primary and ProvidesLanguageModel attributes. It
        /// returns a fresh wrapper rather than the cached primaryProject. The cache is updated
        /// separately by the switch event or the getter.
        /// </summary>
        public IProject OpenAsPrimaryProject(FileInfo path)
        {

            CloseCurrentProject();
            var attributes = new[] { PRIMARY_ATTRIBUTE_GUID, ProjectAttributes.ProvidesLanguageModel };
            lengthyOperationModel.StartNew();
            lengthyOperationModel.IsActive = true;
            _3S.CoDeSys.Core.IProject project;
            try
            {
                // Only an IOException is converted. Any other exception propagates, after the
                // finally block has reset the lengthy operation model.
                try
                {
                    project = SystemInstances.Engine.Projects.OpenProject(path.FullName, attributes);
                }
                catch (IOException exc)
                {
                    Log.Error(exc);
                    throw new InvalidProjectException(exc.Message);
                }
            }
            finally
            {
                lengthyOperationModel.Finish();
                lengthyOperationModel.IsActive = false;
            }

            return MakeProject(project);
        }

        private Project MakeProject(_3S.CoDeSys.Core.IProject project)
        {
            return new Project(project, updateDeviceVersion, changeDevice);
        }

        /// <summary>
        /// Runs the new-file command in batch mode with arguments {null, file name, directory}. A
        /// user cancel or a wrong password shows a message and returns null. The result is whatever
        /// primary project the engine holds afterwards, or null.
        /// </summary>
        public IProject CreateProject(FileInfo path)
        {
            ICommand saveAsCmd = (ICommand)ComponentManager.Singleton.InstanceFactory.CreateInstance(NEW_FILE_COMMAND_GUID, new NewestVersionConstraint());

            lengthyOperationModel.StartNew();
            lengthyOperationModel.IsActive = true;
            try
            {
                saveAsCmd.ExecuteBatch(new string[] {null, path.Name, path.DirectoryName});
            }
            catch (_3S.CoDeSys.Core.CancelledByUserException e)
            {
                Log.Error(e);
                UserMessage.PromptError(e.Message);
                return null;
            }
            catch (_3S.CoDeSys.Core.Objects.WrongEncryptionPasswordException e)
            {
                Log.Error(e);
                UserMessage.PromptInfo(new Localisation.Loc("Project:Wrong_Password_Msg").Text);
                return null;
            }
            catch (IOException exc)
            {
                Log.Error(exc);
                throw new InvalidProjectException(exc.Message);
            }
            finally
            {
                lengthyOperationModel.Finish();
                lengthyOperationModel.IsActive = false;
            }

            // For a .library target the engine writes the file with a .project extension, so it is
            // closed, renamed back and opened again; a failed rename is reported as an invalid
            // project.
            if (HasPrimaryProject && path.Extension.Equals(".library", StringComparison.OrdinalIgnoreCase))
            {
                ClosePrimaryProject();
                // Example: a target of Lib.library is looked for as Lib.project in the same
                // directory and moved back to Lib.library.
                var project = Path.ChangeExtension(path.FullName, "project");
                try
                {
                    File.Move(project, path.FullName);
                }
                catch (Exception exc)
                {
                    Log.Error(exc);
                    throw new InvalidProjectException(exc.Message);
                }

                // Reopens through the command path with no silent update, so the open raises the
                // usual engine events.
                return OpenAsPrimaryProjectViaCommand(path, false);
            }

            return HasPrimaryProject ? PrimaryProject : null;
        }

        /// <summary>
        /// Opens through the engine's open-file command. The result is read back from the engine's
        /// primary project, not from the command, so a command that opens nothing yields null.
        /// </summary>
        public IProject OpenAsPrimaryProjectViaCommand(FileInfo path, bool silentUpdate)
        {
            var openProjectCmd = (ICommand)ComponentManager.Singleton.InstanceFactory.CreateInstance(OPEN_FILE_COMMAND_GUID, new NewestVersionConstraint());
            lengthyOperationModel.StartNew();
            lengthyOperationModel.IsActive = true;
            try
            {
                // Extension checks ignore case, so ".PRO" or ".LIB" also goes through the
                // converter.
                if (path.Extension.Equals(".pro", StringComparison.OrdinalIgnoreCase))
                {
                    openProjectCmd.ExecuteBatch(new string[] { path.FullName, CDS_PROJECT_CONVERTER_GUID.ToString() });
                }
                else if (path.Extension.Equals(".lib", StringComparison.OrdinalIgnoreCase))
                {
                    openProjectCmd.ExecuteBatch(new string[] { path.FullName, CDS_LIBRARY_CONVERTER_GUID.ToString() });
                }
                else
                {
                    // With silentUpdate, the version manager, if present, is told to take the
                    // latest versions without asking. The project is then saved straight away
                    // through CallSave.
                    if (silentUpdate)
                    {
                        IVersionCompatibilityManager versionCompatibilityManager = ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(IVersionCompatibilityManager).FullName) as IVersionCompatibilityManager;
                        if (versionCompatibilityManager != null)
                        {
                            versionCompatibilityManager.SetVersionSelectionMode(VersionSelectionMode.UpdateSilentTakeLastVersion);
                        }

                        openProjectCmd.ExecuteBatch(new string[] { path.FullName });
                        CallSave();
                    }
                    else
                    {
                        openProjectCmd.ExecuteBatch(new string[] { path.FullName });
                    }


                }
            }
            catch (_3S.CoDeSys.Core.CancelledByUserException e)
            {
                Log.Error(e);
                UserMessage.PromptError(e.Message);
                return null;
            }
            catch (_3S.CoDeSys.Core.Objects.WrongEncryptionPasswordException e)
            {
                Log.Error(e);
                UserMessage.PromptInfo(new Localisation.Loc("Project:Wrong_Password_Msg").Text);
                return null;
            }
            catch (IOException exc)
            {
                Log.Error(exc);
                throw new InvalidProjectException(exc.Message);
            }
            finally
            {
                lengthyOperationModel.Finish();
                lengthyOperationModel.IsActive = false;
            }
            return HasPrimaryProject ? PrimaryProject : null;
        }

        /// <summary>
        /// Opens the file read-only with ProvidesLanguageModel and without Primary, so
        /// HasSecondaryProject counts it. Any exception becomes InvalidProjectException. No lengthy
        /// operation is signalled here.
        /// </summary>
        public IProject OpenAsSecondaryProject(FileInfo path)
        {
            var attributes = new[] { ProjectAttributes.ReadOnly, ProjectAttributes.ProvidesLanguageModel };
            _3S.CoDeSys.Core.IProject project;
            try
            {
                project = SystemInstances.Engine.Projects.OpenProject(path.FullName, attributes);
            }
            catch (Exception exc)
            {
                Log.Error(exc);
                throw new InvalidProjectException(exc.Message);
            }

            return MakeProject(project);
        }

        /// <summary>
        /// Closes the engine project whose handle equals the given one. Close errors are only
        /// logged. A null project, a null collection or no match does nothing.
        /// </summary>
        public void CloseSecondaryProject(IProject project)
        {
            if (SystemInstances.Engine.Projects.Projects == null)
                return;

            if (project == null)
                return;

            foreach (var projectToClose in SystemInstances.Engine.Projects.Projects)
            {
                if (projectToClose == null)
                    continue;

                if (projectToClose.Handle.Equals(project.Handle))
                {
                    try
                    {
                        projectToClose.Close();
                    }
                    catch (Exception e)
                    {
                        Log.Error(e);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Returns true only if no primary project remains after the close command. A cancelled
        /// close therefore returns false.
        /// </summary>
        public bool ClosePrimaryProject()
        {
            return CloseCurrentProject();
        }

        /// <summary>
        /// The command builds its own batch arguments. An ApplicationException is logged and
        /// rethrown unchanged, while an IOException is converted to InvalidProjectException.
        /// </summary>
        public void CallSaveSendProjectAsArchive()
        {
            IStandardCommand saveAsCmd = (IStandardCommand)ComponentManager.Singleton.InstanceFactory.CreateInstance(SAVE_SEND_ARCHIVE_CMD_GUID, new NewestVersionConstraint());

            lengthyOperationModel.StartNew();
            lengthyOperationModel.IsActive = true;
            try
            {
                string[] args = saveAsCmd.CreateBatchArguments();
                saveAsCmd.ExecuteBatch(args);
            }
            catch (ApplicationException e)
            {
                Log.Error(e);
                throw;
            }
            catch (IOException e)
            {
                Log.Error(e);
                throw new InvalidProjectException(e.Message);
            }
            finally
            {
                lengthyOperationModel.Finish();
                lengthyOperationModel.IsActive = false;
            }
        }

        /// <summary>
        /// Shows an open-file dialog at the preferred path, filtering on .projectarchive or all
        /// files. Extraction runs, wrapped in a lengthy operation, only when the dialog result is
        /// true.
        /// </summary>
        public void CallExtractArchiveCmd()
        {
            IStandardCommand extractArchiveCmd = (IStandardCommand)ComponentManager.Singleton.InstanceFactory.CreateInstance(EXTRACT_ARCHIVE_CMD_GUID, new NewestVersionConstraint());

            try
            {
                var openFileDialog = new Microsoft.Win32.OpenFileDialog
                {
                    AddExtension = true,
                    DefaultExt = "projectarchive",
                    InitialDirectory = specialPaths.ExistingOrDefaultPreferredPath,
                    Filter = String.Format(
                        new Localisation.Loc("Project:ExtractArchive_FilterProjectArchive").Text +
                        " |*{0}|" + new Localisation.Loc("Project:ExtractArchive_FilterAllFiles").Text + " |*.*",
                        ".projectarchive"),
                    Title = new Localisation.Loc("Project:ExtractArchive_DialogTitle").Text
                };

                var result = openFileDialog.ShowDialog();

                if (result.Value)
                {
                    string[] args = { openFileDialog.FileName };
                    lengthyOperationModel.StartNew();
                    lengthyOperationModel.IsActive = true;
                    try
                    {
                        extractArchiveCmd.ExecuteBatch(args);
                    }
                    finally
                    {
                        lengthyOperationModel.Finish();
                        lengthyOperationModel.IsActive = false;
                    }
                }
            }
            catch (IOException e)
            {
                Log.Error(e);
                throw new InvalidProjectException(e.Message);
            }

        }

        public void CallSaveAs()
        {
            Guid projectSaveAsCmd = new Guid("{6d0d9cc5-67a2-46fd-9d29-fdfa326321e5}");
            IStandardCommand saveAsCmd = (IStandardCommand)ComponentManager.Singleton.InstanceFactory.CreateInstance(projectSaveAsCmd, new NewestVersionConstraint());

            lengthyOperationModel.StartNew();
            lengthyOperationModel.IsActive = true;
            try
            {
                string[] args = saveAsCmd.CreateBatchArguments();
                // This return still runs the finally block, so the lengthy operation is finished
                // even when nothing is saved.
                if (args == null) //user haven't selected file
                    return;
                saveAsCmd.ExecuteBatch(args);
            }
            catch (IOException exc)
            {
                Log.Error(exc);
                throw new InvalidProjectException(exc.Message);
            }
            finally
            {
                lengthyOperationModel.Finish();
                lengthyOperationModel.IsActive = false;
            }
        }

        //this is used whenever user upgrade the project by selection -> you want to save the project automatically
        private void CallSave()
        {
            // No lengthy operation is started here, because the only shown caller,
            // OpenAsPrimaryProjectViaCommand, already runs inside one.
            Guid projectSave = new Guid("{0e1415d3-e28c-46ec-93b1-10a1d470f9df}");
            IStandardCommand saveAsCmd = (IStandardCommand)ComponentManager.Singleton.InstanceFactory.CreateInstance(projectSave, new NewestVersionConstraint());

            try
            {
                string[] args = saveAsCmd.CreateBatchArguments();
                if (args == null) //user haven't selected file
                    return;
                saveAsCmd.ExecuteBatch(args);
            }
            catch (IOException exc)
            {
                Log.Error(exc);
                throw new InvalidProjectException(exc.Message);
            }
        }

        /// <summary>
        /// Encrypted files produce information built from the path alone. Other files are opened as
        /// a secondary project, read and closed. An InvalidProjectException yields an
        /// invalid-project information object, and other exceptions propagate.
        /// </summary>
        public IProjectInformation GetProjectInformation(FileInfo path)
        {
            if (encryption.IsEncrypted(path))
            {
                return ProjectInformation.CreateForEncryptedProject(path);
            }
            else
            {
                IProjectInformation projectInformation;
                try
                {
                    var project = OpenAsSecondaryProject(path);
                    try
                    {
                        projectInformation = project.GetProjectInformation();
                    }
                    finally
                    {
                        // Closed even if reading the information throws.
                        CloseSecondaryProject(project);
                    }
                }
                catch (InvalidProjectException e)
                {
                    Log.Error(e);
                    projectInformation = ProjectInformation.CreateInvalidProjectInformation(path);
                }
                return projectInformation;
            }
        }

        /// <summary>
        /// ChangeThePrimaryProject pairs this with AddEventHandlers. Both accept null, so a switch
        /// to or from no project is fine.
        /// </summary>
        private void RemoveEventHandlers(IProject project)
        {
            if (project == null)
                return;

            project.PathChanged -= project_PathChanged;
            project.DirtyChanged -= project_DirtyChanged;

        }
        private void AddEventHandlers(IProject project)
        {
            if (project == null)
                return;

            project.PathChanged += project_PathChanged;
            project.DirtyChanged += project_DirtyChanged;
        }

        /// <summary>
        /// Reports the current PrimaryProject, read through the refreshing getter, rather than the
        /// wrapper that raised the change.
        /// </summary>
        private void project_DirtyChanged()
        {
            if (DirtyChanged != null && HasPrimaryProject)
            {
                DirtyChanged(PrimaryProject);
            }
        }

        /// <summary>
        /// The old wrapper is unsubscribed before the field is replaced, so it stops feeding this
        /// service. PrimaryProjectChanged fires even when the new project is null.
        /// </summary>
        private void ChangeThePrimaryProject(IProject currentProject, IProject newProject)
        {
            RemoveEventHandlers(currentProject);
            primaryProject = newProject;
            AddEventHandlers(primaryProject);
            OnPrimaryProjectChanged();
        }

        /// <summary>
        /// A path change raises PrimaryProjectChanged but keeps the same cached wrapper.
        /// </summary>
        private void project_PathChanged(IProject obj)
        {
            OnPrimaryProjectChanged();
        }

        /// <summary>
        /// No new primary (null) clears the cache. Otherwise the engine project is wrapped in a
        /// fresh Project.
        /// </summary>
        private void Projects_AfterPrimaryProjectSwitched(_3S.CoDeSys.Core.IProject oldProject, _3S.CoDeSys.Core.IProject newProject)
        {
            IProject newMachine = (newProject == null) ? null : MakeProject(newProject);
            ChangeThePrimaryProject(primaryProject, newMachine);
        }

        private void OnPrimaryProjectChanged()
        {
            if (PrimaryProjectChanged != null)
            {
                PrimaryProjectChanged(this);
            }
        }

        /// <summary>
        /// Closes current project.
        /// </summary>
        /// <returns><code>true</code> indicates project was closed. <code>false</code> otherwise.</returns>
        private bool CloseCurrentProject()
        {
            // Created through ComponentManager.CreateInstance without a version constraint, unlike
            // the other commands here.
            ICommand closeFile = (ICommand)ComponentManager.Singleton.CreateInstance(CLOSE_FILE_COMMAND_GUID);
            try
            {
                // User cancellation is swallowed silently, and other failures are logged and
                // shown. Success is judged only by whether a primary project remains afterwards.
                closeFile.ExecuteBatch(new string[0]);
            }
            catch (OperationCanceledException)
            {
                // project closing cancelled by user. No need to notify the user.
            }
            catch (CancelledByUserException)
            {
                // project closing cancelled by user. No need to notify the user.
            }
            catch (Exception e)
            {
                Log.Error(e);
                UserMessage.PromptError(e.Message);
            }

            return !HasPrimaryProject;
        }

        /// <summary>
        /// Returns the recent-project entries with their leading number removed. Example: "1
        /// A.project" becomes "A.project". An entry without a space gives IndexOf -1, so the whole
        /// string is kept, trimmed. Any failure becomes InvalidProjectException.
        /// </summary>
        public string[] GetRecentProjects()
        {
            Guid commandGuid = new Guid("{6CD635DE-B047-4402-8EF2-973AA9C415DF}"); //RecentProjectsCommand GUID
            IListCommand recentProjectsList = (IListCommand)ComponentManager.Singleton.InstanceFactory.CreateInstance(commandGuid, new NewestVersionConstraint());
            try
            {
                string[] list = recentProjectsList.Subcommands;
                string[] projects = new string[list.Length];

                for (int i = 0; i < projects.Length; i++)
                {
                    string itemPath = list[i];
                    string path = itemPath.Substring(itemPath.IndexOf(" ") + 1).Trim();
                    projects[i] = path;
                }
                return projects; //return only path without number
            }
            catch (Exception e)
            {
                Log.Error(e);
                throw new InvalidProjectException(e.Message);
            }
        }

        public void ActivateDownloadInformationFilesOption()
        {
            SourceDownloadOptions.ActivateDownloadInformationFilesOption();
        }

        /// <summary>
        /// Returns the "project" command-line option, or null when it is missing or empty.
        /// </summary>
        public string GetInitialProjectPath()
        {
            CommandLine commandLine = new CommandLine();
            string path = commandLine.GetOptionValue("project");
            if (!String.IsNullOrEmpty(path))
            {
                return path;
            }

            return null;
        }
    }
    #endregion
}
