/*
 * Lists the languages the plug-in can show, and reads or writes the startup culture held by the
 * CoDeSys component manager. SupportedLanguages is built lazily on first access from the cultures
 * registered for the plug-in GUID, plus one extra entry with a null culture that stands for "same
 * as the operating system". ApplicationLanguage maps the manager's two settings, the same-as-OS
 * flag and the specific culture, to one of those entries and back, and raises PropertyChanged when
 * set. GetApplicationLanguageNameOrDefaultNameIfNotSupported turns the current setting into a
 * culture name and falls back to "en" whenever the result is not a supported culture.
 */
namespace GardeNor.Frame.Plugin.CoDeSys
{
    using _3S.CoDeSys.Core.Components;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using Localisation;
    public class LanguagesService : ILanguagesService, INotifyPropertyChanged
    {
        /// <summary>
        /// Identifies the plug-in whose registered cultures Initialize reads from the plug-in
        /// cache.
        /// </summary>
        public readonly Guid CODESYS_FRAME_PLUGIN_GUID = new Guid("{55da38af-e78a-46ae-915b-7686657f6fac}");

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        public IEnumerable<LanguageInfo> SupportedLanguages
        {
            get
            {
                // The list is built once on first access; later calls return the same list.
                if(_languageInfo == null)
                {
                    Initialize();
                }

                return _languageInfo;
            }
        }

        public LanguageInfo ApplicationLanguage
        {
            get
            {
                if(ComponentManager.Singleton.SameStartupCultureAsOS)
                {
                    // This always finds an entry, because Initialize appends the null-culture
                    // entry last.
                    return SupportedLanguages.Where(language => language != null && language.CultureInfo == null).First();
                }
                else
                {
                    // Matches only on the two-letter code, so a startup culture of "de-AT" picks
                    // the first supported German entry; First throws if no supported culture has
                    // that code, and GetApplicationLanguageNameOrDefaultNameIfNotSupported avoids
                    // that case by calling CultureSupported first.
                    return SupportedLanguages.Where(language => language != null && language.CultureInfo != null &&
                                                language.CultureInfo.TwoLetterISOLanguageName.Equals(ComponentManager.Singleton.SpecificStartupCulture.TwoLetterISOLanguageName)).First();
                }
            }
            set
            {
                // A null culture is the follow-the-OS entry, so only the flag is set and the
                // specific culture is left as it was.
                if(value.CultureInfo == null)
                {
                    ComponentManager.Singleton.SameStartupCultureAsOS = true;
                }
                else
                {
                    ComponentManager.Singleton.SameStartupCultureAsOS = false;
                    ComponentManager.Singleton.SpecificStartupCulture = value.CultureInfo;
                }

                if(PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ApplicationLanguage"));
                }
            }
        }

        public CultureInfo InstalledUICulture
        {
            get
            {
                return CultureInfo.InstalledUICulture;
            }
        }

        public bool CultureSupported(string twoLetterISOLanguageName)
        {
            foreach(LanguageInfo supportedLanguage in SupportedLanguages)
            {
                // Two-letter codes are compared with ordinal, case-sensitive Equals; the
                // null-culture entry never matches.
                if(supportedLanguage != null && supportedLanguage.CultureInfo != null && supportedLanguage.CultureInfo.TwoLetterISOLanguageName.Equals(twoLetterISOLanguageName))
                {
                    return true;
                }
            }
            return false;
        }

        public string DefaultLanguage
        {
            get
            {
                return "en";
            }
        }

        public string GetApplicationLanguageNameOrDefaultNameIfNotSupported()
        {
            string languageName = null;

            // SpecificStartupCulture only matters when the same-as-OS flag is off.
            if(!ComponentManager.Singleton.SameStartupCultureAsOS &&
               !CultureSupported(ComponentManager.Singleton.SpecificStartupCulture.TwoLetterISOLanguageName))
            {
                // Falls back to "en" when the chosen language is not among the plug-in's cultures.
                languageName = DefaultLanguage;
            }
            else if(ApplicationLanguage.CultureInfo != null)
            {
                // Returns the full culture name, which can include a region part, unlike the
                // two-letter codes returned by the other branches.
                languageName = ApplicationLanguage.CultureInfo.Name;
            }
            else
            {
                // Culture null: Same as OS
                // -> case only occurs when the language is the same as the one of the OS.

                languageName = InstalledUICulture.TwoLetterISOLanguageName;

                // The OS UI language, e.g. "fr", is used only if the plug-in ships it; otherwise
                // "en" is returned.
                if(!CultureSupported(languageName))
                {
                    languageName = DefaultLanguage;
                }
            }
            return languageName;
        }

        #region Private

        private List<LanguageInfo> _languageInfo = null;

        private void Initialize()
        {
            _languageInfo = new List<LanguageInfo>();

            // Takes the first version the cache reports for the GUID; First throws if none is
            // registered.
            Version version = ComponentManager.Singleton.PlugInCache.GetPlugInVersions(CODESYS_FRAME_PLUGIN_GUID).First();
            PlugInInformation info = ComponentManager.Singleton.PlugInCache.GetPlugInInformation(new PlugInName(CODESYS_FRAME_PLUGIN_GUID, version));

            foreach(CultureInfo cultureInfo in info.CulturesFast)
            {
                _languageInfo.Add(new LanguageInfo(cultureInfo));
            }

            // Appended after the plug-in cultures, so it is always the last entry; its null
            // culture means "same language as the OS".
            _languageInfo.Add(new LanguageInfo(null));
        }

        #endregion
    }

    /// <summary>
    /// Wraps one culture for display; a null culture stands for following the OS language.
    /// </summary>
    public class LanguageInfo
    {
        public LanguageInfo(CultureInfo cultureInfo)
        {
            _cultureInfo = cultureInfo;
        }

        public string CultureName
        {
            get
            {
                // Gives the native name, e.g. "Deutsch" for German; the null entry gets a
                // localized text instead.
                if(_cultureInfo != null)
                {
                    return _cultureInfo.NativeName;
                }
                else
                {
                    return new Loc("Default:Same_Language_As_Windows_Msg").Text;
                }
            }
        }

        public CultureInfo CultureInfo
        {
            get
            {
                return _cultureInfo;
            }
        }

        #region Private

        private CultureInfo _cultureInfo = null;

        #endregion
    }
}
