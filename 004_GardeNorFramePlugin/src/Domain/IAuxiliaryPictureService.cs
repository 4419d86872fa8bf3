/*
 * Stores, loads and deletes pictures kept in a project under a string key, and lets the user pick
 * a new one. A picture can be saved from a file path or a stream.
 */
using System.Windows.Controls;

namespace GardeNor.Frame.Plugin.Domain
{
	public interface IAuxiliaryPictureService
	{
		void Save(IProject project, string key, string path, bool allowSetDirty);
		void Save(IProject project, string key, System.IO.Stream stream, bool allowSetDirty);
		/// <summary>
		/// Pictures are read back either as a WPF Image here or as raw bytes below.
		/// </summary>
		Image TryGetPicture(IProject project, string key);
		void Delete(IProject project, string key, bool allowSetDirty);

		byte[] GetPictureAsByteArray(IProject project, string key);

		void LetUserSelectAndSave(IProject project, string key, string title, string filter, string initialDirectory, bool allowSetDirty);
	}
}
