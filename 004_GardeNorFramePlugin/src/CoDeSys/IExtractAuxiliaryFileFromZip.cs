/*
 * Returns a WPF Image read under a key from a project file.
 */
using System.IO;
using System.Windows.Controls;

namespace GardeNor.Frame.Plugin.CoDeSys
{
	public interface IExtractAuxiliaryFileFromZip
	{
		Image ExtractImage(FileInfo project, string key);
	}
}
