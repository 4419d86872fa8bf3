/*
 * Paired start and stop calls that hand key handling over to CoDeSys and take it back.
 */
namespace GardeNor.Frame.Plugin.Classic
{
	public interface ISwitchKeyHandlingCustomizationProvider
	{
		void StartGivingKeyHandlingToCoDeSys();

		void StopGivingKeyHandlingToCoDeSys();
	}
}
