/*
 * Collects text messages, split by severity into information and error entries.
 */
namespace GardeNor.Frame.Plugin.Classic
{
	public interface ICoDeSysMessageStorage
	{
		void AddInfo(string message);
		void AddError(string message);
	}
}
