/*
 * Opens, creates, saves and closes projects. There is one primary project, and secondary projects
 * are opened and closed on their own. Events are raised around primary project changes, saving,
 * dirty state and object deletion.
 */
using System;
using System.IO;
using GardeNor.Frame.Plugin.CoDeSys.Properties;
using GardeNor.Frame.Plugin.Domain;

namespace GardeNor.Frame.Plugin.CoDeSys
{
	public interface IProjectService
	{
		IProject PrimaryProject { get; }
		bool HasPrimaryProject { get; }

		IProject OpenAsPrimaryProject(FileInfo path);
		IProject CreateProject(FileInfo path);
		IProject OpenAsPrimaryProjectViaCommand(FileInfo path, bool silentUpdate);
		bool ClosePrimaryProject();

		IProject OpenAsSecondaryProject(FileInfo path);
		void CloseSecondaryProject(IProject project);

		IProjectInformation GetProjectInformation(FileInfo path);

		event Action<IProjectService> PrimaryProjectChanged;
		event Action BeforeSavingProject;
		void CallSaveAs();

		string[] GetRecentProjects();

		event Action<IProject> DirtyChanged;

		/// <summary>
		/// Separate events before and after closing the primary project let subscribers act on
		/// either side of the close.
		/// </summary>
		event Action BeforeClosingPrimaryProject;
		event Action AfterPrimaryProjectClosed;

		event Action<Guid> AfterObjectDeleted;

		void CallSaveSendProjectAsArchive();
		void CallExtractArchiveCmd();

		bool PrimaryProjectIsDirty { get; }
        
        void ActivateDownloadInformationFilesOption();
        string GetInitialProjectPath();
	}
}
