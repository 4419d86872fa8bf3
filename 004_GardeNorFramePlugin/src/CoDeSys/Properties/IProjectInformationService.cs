/*
 * Reads and writes a given project's information by key, returns pictures as byte arrays, and
 * hands out the structured view and external file reader for that project.
 */
using _3S.CoDeSys.ProjectInfoObject;
using GardeNor.Frame.Plugin.Domain;

namespace GardeNor.Frame.Plugin.CoDeSys.Properties
{
	public interface IProjectInformationService
	{
		IProjectInfoObject GetProjetInfoObject(IProject project);
		void SetProjectInformation(string propertyName, string value, IProject project);
		IStructuredViewer GetStructuredView(IProject project);
		IExternalFileReader GetExternalFileReader(IProject project);
		byte[] GetMachineLayoutPicture(IProject project);
		string GetProjectInformation(string key, IProject project);
		byte[] GetProjectPicture(IProject project);
		void DeleteProjectPicture(IProject project);
		/// <summary>
		/// Takes the project explicitly, where IProjectInformation offers the same call without
		/// one.
		/// </summary>
		void LetUserSelectNewProjectPicture(IProject project, string dialogTitle, string fileFilter, string initialDirectory);

		bool HasProjectInformationFor(string key, IProject project);
	}
}
