/*
 * Exposes remote directory entries as IDirInfo values and can signal property changes through
 * INotifyPropertyChanged.
 */
using System.ComponentModel;
using _3S.CoDeSys.Core.Online;

namespace GardeNor.Frame.Plugin.CoDeSys.Commissioning
{
	public interface IRemoteFileSystem : INotifyPropertyChanged
	{
		bool OnlineDataAvailable { get; }
		IDirInfo[] GetDirInfos();
		void ListDirectoryContent();
	}
}
