/*
 * Looks up a folder node of a structured view by name.
 */
using _3S.CoDeSys.Core.Objects;

namespace GardeNor.Frame.Plugin.CoDeSys.Properties
{
	public interface IStructuredViewer
	{	
		ISVNode GetFolder(string foldername);
	}
}
