/*
 * Asks the user through messages of several severities; the cancel variants return a CoDeSys
 * PromptResult.
 */
using _3S.CoDeSys.Core;

namespace GardeNor.Frame.Plugin.Classic
{
	public interface ICoDeSysUserPrompt
	{
		void PromptError(string message);

		PromptResult PromptWithCancel(string message);

		PromptResult PromptYesNoCancel(string message);

		void PromptInformation(string message);

		void PromptWarning(string message);

		/// <summary>
		/// Returns an int, not one of the option strings.
		/// </summary>
		int PromptMultipleChoice(string message, string[] options);
	}
}
