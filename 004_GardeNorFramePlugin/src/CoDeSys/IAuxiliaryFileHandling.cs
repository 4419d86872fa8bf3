/*
 * Saves, loads and deletes streams kept in a project under a string key; the changing calls also
 * take allowSetDirty.
 */
using System.IO;
using GardeNor.Frame.Plugin.Domain;

namespace GardeNor.Frame.Plugin.CoDeSys
{
	public interface IAuxiliaryFileHandling
	{
		void Save(IProject project, string key, Stream stream, bool allowSetDirty);

		Stream Load(IProject project, string key);

		void Delete(IProject project, string key, bool allowSetDirty);
	}
}
