/*
 * A single picture within a project: save it from a stream, delete it, read it as bytes, or let
 * the user select and save a new one.
 */
namespace GardeNor.Frame.Plugin.Domain
{
	public interface IPicture
	{
		void Save(IProject project, System.IO.Stream stream, bool allowSetDirty);
		void Delete(IProject project, bool allowSetDirty);
		byte[] GetPictureAsByteArray(IProject project);
		void LetUserSelectAndSave(IProject project, string title, string filter, string initialDirectory, bool allowSetDirty);
	}
}
