/*
 * Lists supported languages, gets and sets the application language, and checks cultures by
 * two-letter ISO language name against a default.
 */
using System.Collections.Generic;
using System.Globalization;

namespace GardeNor.Frame.Plugin.CoDeSys
{
	public interface ILanguagesService
	{
		IEnumerable<LanguageInfo> SupportedLanguages { get; }

		LanguageInfo ApplicationLanguage { set; get; }

		CultureInfo InstalledUICulture { get; }

		bool CultureSupported(string twoLetterISOLanguageName);

		string DefaultLanguage { get; }

		string GetApplicationLanguageNameOrDefaultNameIfNotSupported();
	}
}
