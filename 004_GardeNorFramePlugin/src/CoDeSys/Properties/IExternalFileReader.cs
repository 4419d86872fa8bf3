/*
 * Lets a user pick an external file and add it to a named folder, returning a Guid. It also opens,
 * saves or deletes structured view nodes.
 */
using System;
using _3S.CoDeSys.Core.Objects;

namespace GardeNor.Frame.Plugin.CoDeSys.Properties
{
	public interface IExternalFileReader: IStructuredViewer
	{
		string SelectExternalFile(string fileSelectionTitle, string fileSelectionFilter, string initialDirectory);
		Guid AddExternalFileToFolder(string folderName, string externalFilePath);
		void OpenExternalFile(ISVNode externalFileNode);
		void SaveExternalFile(ISVNode externalFileNode, string filename);
		void DeleteMetaObject(Guid objectGuid);
	}
}
