/*
 * Extends the CoDeSys IFrame4 frame with calls to enter and leave classic mode.
 */
using _3S.CoDeSys.Core.Views;

namespace GardeNor.Frame.Plugin.Classic
{
	public interface ICodeSysFrame : IFrame4
	{
		void SwitchToClassic();

		void SwitchBackFromClassic();
	}
}
