/*
 * Copies a project from a source path to a target path, returning the copy's location through an
 * out parameter, and asks for new project paths.
 */
using System.IO;

namespace GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject
{
	public interface IProjectDuplicator
	{
        bool CreateCopy(string sourcePath, string targetPath, out FileInfo thisIsWhereCopyIsLocated);

		FileInfo GetNewProjectPath(bool overwritePrompt);
	}
}
