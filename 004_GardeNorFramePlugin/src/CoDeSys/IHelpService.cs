/*
 * Opens about information, general help, or help for a given topic.
 */
using System;

namespace GardeNor.Frame.Plugin.CoDeSys
{
	public interface IHelpService
	{
		void ShowAbout();
		void ShowIXMETORHelp();
		void ShowContextSensitiveHelp(String associatedOnlineHelpTopic);
	}
}
