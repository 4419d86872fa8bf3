/*
 * Single callback that receives the selected project as a FileInfo.
 */
using System.IO;

namespace GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject
{
	public interface IHandleProjectSelection
	{
		void HandleProjectSelected(FileInfo path);
	}
}
