/*
 * Asks for a file given a title, filter and start directory, returning a string.
 */
namespace GardeNor.Frame.Plugin.Domain
{
	public interface IFileSelector
	{
		string Select(string fileSelectionTitle, string fileSelectionFilter, string initialDirectory);
	}
}
